/*
 * Checks business-travel flight standards against a fare or a chosen route and records each breach
 * as an OverStandardItem. mCabinStandard handles one route and fare. It takes travellers from the
 * booking request or from the exchange request's checked tickets, keeps the standards that fit the
 * route's total mileage, and hands them to mCabinStandardSubFun, which appends items to
 * fare.OverStandards. mPassengerStandard and mTicketStandard instead clear each passenger's or
 * ticket's own OverStandards and refill it through FillOverStandards from every search result that
 * has a selected route and fare, tagging each item with the result's position and route key.
 * Nothing is checked unless the request's travel mode is EnumTravelMode.因公.
 */
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Models;
using SyveNo.State;
using Masa.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveNo.Components.Pages.Flight.Helper
{
    /// <summary>
    /// Stateless helper; all results are written into lists owned by the fare, passenger or ticket
    /// objects passed in.
    /// </summary>
    public static class FlightStandardHelper
    {
        /// <summary>
        /// Appends violations to fare.OverStandards for each traveller, from the booking request or
        /// the exchange request depending on isBookOperate. Nothing is cleared first, so calling
        /// this twice on the same fare duplicates the items.
        /// </summary>
        public static void mCabinStandard(bool isBookOperate, FlightStateContainer flightState, Shares.Dtos.DM.DtoFlightRouteRet route, Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare fare,
            decimal dayLowAmount, decimal flightLowAmount)
        {
            // When isBookOperate is true but the booking mode is not 因公, the else-if below is
            // skipped because it requires isBookOperate to be false, so nothing is added.
            if (isBookOperate && flightState.SearchRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                foreach (var passenger in flightState.SearchRq.Passengers)
                {
                   // A standard with StartMileage and EndMileage both 0 applies to every route.
                   // Any other standard applies only when the summed Tpm of the route's flights
                   // falls in [StartMileage, EndMileage). Example: legs of 600 and 500 give 1100,
                   // so a 0–1000 band is dropped and a 1000–2000 band is kept. With a null route
                   // only 0/0 standards survive. A null FlightStandards list stays null, and the
                   // sub-function then adds nothing.
                   var flightStandards= passenger.FlightStandards?.Where(q => (q.StartMileage == 0 && q.EndMileage == 0) || (route != null && q.StartMileage <= route.Flights.Sum(r => r.Tpm) && q.EndMileage > route.Flights.Sum(r => r.Tpm))).ToList();
                    mCabinStandardSubFun(isBookOperate,passenger.Rph,passenger.DisplayName,flightStandards,route,fare,dayLowAmount,flightLowAmount);
                }
            }
            else if (!isBookOperate && flightState.ExchangeRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                // Checked tickets are given no Rph here, so each ticket's 1-based position in
                // CheckedTickets serves as PassengerRph. mTicketStandard numbers tickets the same
                // way, so items from both paths refer to the same ticket.
                int i = 0;
                foreach (var ticket in flightState.ExchangeRq.CheckedTickets)
                {
                   var flightStandards= ticket.FlightStandards?.Where(q => (q.StartMileage == 0 && q.EndMileage == 0) || (route != null && q.StartMileage <= route.Flights.Sum(r => r.Tpm) && q.EndMileage > route.Flights.Sum(r => r.Tpm))).ToList();
                    // Pre-increment makes the first ticket 1, the second 2, and so on.
                    mCabinStandardSubFun(isBookOperate, ++i, ticket.PassengerName, flightStandards, route, fare, dayLowAmount, flightLowAmount);
                }
            }
        }
        //客票/舱位规则
        public static void mCabinStandardSubFun(bool isBookOperate,int passengerRph, string passengerName,List<Shares.Dtos.Client.DtoDomesticFlightStandardConfigInfo> flightStandards, Shares.Dtos.DM.DtoFlightRouteRet route, Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare fare, 
            decimal dayLowAmount,decimal flightLowAmount)
        {
            //客票/舱位规则
            if (flightStandards != null)
            {
                // Each standard is tested on all five checks independently, so one standard can
                // add several items, and equal items from different standards are not merged.
                foreach (var s in flightStandards)
                {
                    //判断不允许预订机票的标准
                    if (s.NotAllowedToFlyConfig != null)
                    {
                        //无航程限制
                        if (s.NotAllowedToFlyConfig.CityList == null || s.NotAllowedToFlyConfig.CityList.Count == 0)
                        {
                            // An empty or missing city list means the standard blocks booking on
                            // any route.
                            fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                PassengerRph = passengerRph,
                                OverStandardTitle = $"{passengerName}违反了不允许预订机票的标准",
                                Method = s.NotAllowedToFlyConfig.ControlMethod
                            });
                        }
                        //有航程限制
                        else
                        {
                            // With a city list but no route there is nothing to match, so no item
                            // is added.
                            if (route != null)
                            {
                                // Matching ignores direction. An entry matches when its departure
                                // city equals either end of the route and its arrival city is the
                                // other end or null. Example: for route 1→2, entry (2, null)
                                // matches through the second clause, so a null arrival means any
                                // route that starts or ends in that city.
                                var cs = (s.NotAllowedToFlyConfig.CityList.Where(c => (c.DepartureCityId == route.DepartureCityId && (c.ArrivalCityId == route.ArrivalCityId || c.ArrivalCityId == null))
                                || (c.DepartureCityId == route.ArrivalCityId && (c.ArrivalCityId == route.DepartureCityId || c.ArrivalCityId == null)))).ToList();
                                if (cs != null && cs.Count > 0)
                                {
                                    foreach (var c in cs)
                                    {
                                        // One item is added per matching city entry, so two
                                        // matching entries produce two items for the same
                                        // standard.
                                        fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                        {
                                            PassengerRph=passengerRph,
                                            OverStandardTitle=$"{passengerName}违反了{c.DepartureCity}-{c.ArrivalCity}航程不允许预订机票的标准",
                                            Method=s.NotAllowedToFlyConfig.ControlMethod
                                        });
                                    }
                                }
                            }
                        }
                    }

                    //判断提前订票的标准
                    if (s.BookedInAdvanceConfig != null)
                    {
                        // Whole calendar days between today's date and the departure date; the
                        // time of day is dropped by formatting both to yyyy-MM-dd. A flight
                        // tomorrow at 08:00 checked today at 23:00 counts as 1 day, so with Day =
                        // 3 it is flagged. With no route there is no departure to check.
                        if (route != null && (DateTime.Parse(route.DepartureTime.ToString("yyyy-MM-dd")) - DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"))).Days < s.BookedInAdvanceConfig.Day)
                        {
                            // A Discount of 0 or less makes this a plain advance-booking rule: any
                            // late booking is flagged. A positive Discount lets a late booking
                            // through when the fare's MaxDiscount is at most that value. Example:
                            // Day 3, Discount 5, booked one day ahead: MaxDiscount 7 is flagged
                            // and MaxDiscount 5 is not, because the test is strictly greater.
                            if (s.BookedInAdvanceConfig.Discount <= 0)
                            {
                                fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                {
                                    PassengerRph = passengerRph,
                                    OverStandardTitle = $"{passengerName}违反了提前{s.BookedInAdvanceConfig.Day}天预订的标准",
                                    Method = s.BookedInAdvanceConfig.ControlMethod
                                });
                            }
                            else if (fare.MaxDiscount > s.BookedInAdvanceConfig.Discount)
                            {
                                // The title includes both the required day count and the discount
                                // ceiling the late booking exceeded.
                                fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                {
                                    PassengerRph = passengerRph,
                                    OverStandardTitle = $"{passengerName}违反了未提前{s.BookedInAdvanceConfig.Day}天预订必须预订{s.BookedInAdvanceConfig.Discount}折以下舱位的标准",
                                    Method = s.BookedInAdvanceConfig.ControlMethod
                                });
                            }
                        }
                    }

                    //判断可预订的舱位等级的标准
                    if (s.ClassesAllowedConfig != null)
                    {
                        // Flags the fare if any fare basis has a cabin level outside
                        // AllowedCabinList. A null FareBasises makes the comparison with true
                        // false, and an empty list makes Any false, so neither adds an item.
                        if (fare.FareBasises?.Any(basis => !s.ClassesAllowedConfig.AllowedCabinList.Contains(basis.CabinLevel)) == true)
                        {
                            fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                PassengerRph = passengerRph,
                                OverStandardTitle = $"{passengerName}违反了舱位等级限制的标准",
                                Method = s.ClassesAllowedConfig.ControlMethod
                            });
                        }
                    }

                    //判断预订舱位的折扣的标准
                    if (s.DiscountLimitConfig != null)
                    {
                        // Only fares whose CabinClassName is exactly "Y" are limited. Any other
                        // cabin class skips this check whatever its discount.
                        if (fare.CabinClassName == "Y" && fare.MaxDiscount > s.DiscountLimitConfig.Discount)
                        {
                            fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                PassengerRph = passengerRph,
                                OverStandardTitle = $"{passengerName}违反了普通经济舱只能预订{s.DiscountLimitConfig.Discount}折及以下的标准",
                                Method = s.DiscountLimitConfig.ControlMethod
                            });
                        }
                    }

                    //判断最低价控制
                    if (s.LowPriceControlConfig != null)
                    {
                        // The two low-price types are exclusive. TotalAmount is compared with the
                        // caller's day-wide or flight-wide lowest amount, and an equal amount
                        // passes. Example: dayLowAmount 800 and TotalAmount 850 add one item,
                        // while TotalAmount 800 adds none.
                        if (s.LowPriceControlConfig.LowPriceType == Shares.Enums.EnumLowPriceType.全天最低价 && fare.TotalAmount > dayLowAmount)
                        {
                            fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                PassengerRph = passengerRph,
                                OverStandardTitle = $"{passengerName}违反了全天最低价的标准",
                                Method = s.LowPriceControlConfig.ControlMethod
                            });
                        }
                        else if (s.LowPriceControlConfig.LowPriceType == Shares.Enums.EnumLowPriceType.航班最低价 && fare.TotalAmount >flightLowAmount)
                        {
                            // A low-price type that is neither of the two compared values adds
                            // nothing.
                            fare.OverStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                PassengerRph = passengerRph,
                                OverStandardTitle = $"{passengerName}违反了航班最低价的标准",
                                Method = s.LowPriceControlConfig.ControlMethod
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds every booking passenger's OverStandards across all search results, each with a
        /// selected route and fare, for use after a route or fare has been chosen.
        /// </summary>
        public static void mPassengerStandard(FlightStateContainer flightState)
        {
            // Clearing happens before the mode and null checks. Lists are therefore emptied even
            // when nothing is re-added, and repeated calls do not pile up items.
            flightState.SearchRq.Passengers.ForEach(p => {  p.OverStandards.Clear();});
            if (flightState.SearchRss != null && flightState.SearchRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                // The index is 1-based and advances for every search result, including those
                // skipped for lack of a selection. If the second result has no selection, the
                // third result's items still carry 3.
                int fareRouteIndex = 1;
                foreach (var searchRs in flightState.SearchRss)
                {
                    var selection = searchRs.SelectedRouteAndFare;
                    // All three are required because FillOverStandards reads the route and fare
                    // without null checks for several of its tests.
                    if (selection != null && selection.SelectedRoute != null && selection.SelectedFare != null)
                    {
                        foreach(var passenger in flightState.SearchRq.Passengers)
                        {
                            // Each passenger's list collects items from every selected route, and
                            // FareRouteIndex tells them apart.
                            FillOverStandards(passenger.Rph, passenger.FlightStandards, passenger.OverStandards,fareRouteIndex, selection);
                        }
                    }
                    fareRouteIndex++;
                }
            }
        }

        /// <summary>
        /// Mirrors mPassengerStandard for the checked tickets of an exchange request, using the
        /// exchange request's travel mode.
        /// </summary>
        public static void mTicketStandard(FlightStateContainer flightState)
        {
            // Cleared unconditionally for the same reason as in mPassengerStandard.
            flightState.ExchangeRq.CheckedTickets.ForEach(t => { t.OverStandards.Clear(); });
            if (flightState.SearchRss != null && flightState.ExchangeRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                int fareRouteIndex = 1;
                foreach (var searchRs in flightState.SearchRss)
                {
                    var selection = searchRs.SelectedRouteAndFare;
                    if (selection != null && selection.SelectedRoute != null && selection.SelectedFare != null)
                    {
                        // Reset for each route so a given ticket gets the same 1-based number on
                        // every route, matching the numbering in mCabinStandard.
                        int i = 0;
                        foreach (var ticket in flightState.ExchangeRq.CheckedTickets)
                        {
                            // Tickets pass their own standards and their own OverStandards list,
                            // so results stay per ticket.
                            FillOverStandards(++i, ticket.FlightStandards, ticket.OverStandards, fareRouteIndex, selection);
                        }
                    }
                    fareRouteIndex++;
                }
            }
        }

        /// <summary>
        /// Runs the same five checks as mCabinStandardSubFun with three differences: titles leave
        /// out the traveller's name, items carry FareRouteIndex and FareRouteKey, and the lowest
        /// amounts come from the selection itself. Both callers pass only selections whose route
        /// and fare are non-null.
        /// </summary>
        private static void FillOverStandards(int rph,List<Shares.Dtos.Client.DtoDomesticFlightStandardConfigInfo>? flightStandards, List<Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem>? overStandards,
            int fareRouteIndex, SelectedRouteAndFare selectedRouteAndFare)
        {
            // Both values are taken once from the selection; the lowest-price check reads
            // DayLowAmount and FlightLowAmount from the same object.
            var selectRoute = selectedRouteAndFare.SelectedRoute;
            var fare = selectedRouteAndFare.SelectedFare;
            //客票/舱位规则
            if (flightStandards != null)
            {
                // As in mCabinStandardSubFun, each standard can add items from several checks
                // independently.
                foreach (var s in flightStandards)
                {
                    //判断不允许预订机票的标准
                    if (s.NotAllowedToFlyConfig != null)
                    {
                        //无航程限制
                        if (s.NotAllowedToFlyConfig.CityList == null || s.NotAllowedToFlyConfig.CityList.Count == 0)
                        {
                            // A null route key is stored as an empty string, so FareRouteKey is
                            // never null on items built here.
                            overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                FareRouteIndex = fareRouteIndex,
                                FareRouteKey = selectRoute?.Key??"",
                                PassengerRph = rph,
                                OverStandardTitle = "违反了不允许预订机票的标准",
                                Method = s.NotAllowedToFlyConfig.ControlMethod
                            });
                        }
                        //有航程限制
                        else
                        {
                            // Same direction-insensitive city match as in mCabinStandardSubFun,
                            // with null arrival meaning any route touching that departure city.
                            var cs = (s.NotAllowedToFlyConfig.CityList.Where(c => (c.DepartureCityId == selectRoute.DepartureCityId && (c.ArrivalCityId == selectRoute.ArrivalCityId || c.ArrivalCityId == null))
                            || (c.DepartureCityId == selectRoute.ArrivalCityId && (c.ArrivalCityId == selectRoute.DepartureCityId || c.ArrivalCityId == null)))).ToList();
                            if (cs != null && cs.Count > 0)
                            {
                                foreach (var c in cs)
                                {
                                    // One item per matching city entry, each tagged with the route
                                    // index and key.
                                    overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                    {
                                        FareRouteIndex= fareRouteIndex,
                                        FareRouteKey = selectRoute?.Key ?? "",
                                        PassengerRph = rph,
                                        OverStandardTitle = $"违反了{c.DepartureCity}-{c.ArrivalCity}航程不允许预订机票的标准",
                                        Method = s.NotAllowedToFlyConfig.ControlMethod
                                    });
                                }
                            }
                        }
                    }

                    //判断提前订票的标准
                    if (s.BookedInAdvanceConfig != null)
                    {
                        // Counts whole calendar days between today and departure by formatting
                        // both dates to yyyy-MM-dd, so the time of day has no effect.
                        if ((DateTime.Parse(selectRoute.DepartureTime.ToString("yyyy-MM-dd")) - DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"))).Days < s.BookedInAdvanceConfig.Day)
                        {
                            // A Discount of 0 or less flags any late booking. A positive Discount
                            // flags it only when MaxDiscount is strictly above that value.
                            if (s.BookedInAdvanceConfig.Discount <= 0)
                            {
                                overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                {
                                    FareRouteIndex = fareRouteIndex,
                                    FareRouteKey = selectRoute?.Key ?? "",
                                    PassengerRph = rph,
                                    OverStandardTitle = $"违反了提前{s.BookedInAdvanceConfig.Day}天预订的标准",
                                    Method = s.BookedInAdvanceConfig.ControlMethod
                                });
                            }
                            else if (fare.MaxDiscount > s.BookedInAdvanceConfig.Discount)
                            {
                                overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                                {
                                    FareRouteIndex = fareRouteIndex,
                                    FareRouteKey = selectRoute?.Key ?? "",
                                    PassengerRph = rph,
                                    OverStandardTitle = $"违反了未提前{s.BookedInAdvanceConfig.Day}天预订必须预订{s.BookedInAdvanceConfig.Discount}折以下舱位的标准",
                                    Method = s.BookedInAdvanceConfig.ControlMethod
                                });
                            }
                        }
                    }

                    //判断可预订的舱位等级的标准
                    if (s.ClassesAllowedConfig != null)
                    {
                        // A null or empty FareBasises adds no item; one basis outside the allowed
                        // list is enough to flag the fare.
                        if (fare.FareBasises?.Any(basis => !s.ClassesAllowedConfig.AllowedCabinList.Contains(basis.CabinLevel)) == true)
                        {
                            overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                FareRouteIndex = fareRouteIndex,
                                FareRouteKey = selectRoute?.Key ?? "",
                                PassengerRph = rph,
                                OverStandardTitle = "违反了舱位等级限制的标准",
                                Method = s.ClassesAllowedConfig.ControlMethod
                            });
                        }
                    }

                    //判断预订舱位的折扣的标准
                    if (s.DiscountLimitConfig != null)
                    {
                        // Restricted to fares whose cabin class is exactly "Y"; a higher
                        // MaxDiscount on other cabins is not checked here.
                        if (fare?.CabinClassName == "Y" && fare.MaxDiscount > s.DiscountLimitConfig.Discount)
                        {
                            overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                FareRouteIndex = fareRouteIndex,
                                FareRouteKey = selectRoute?.Key ?? "",
                                PassengerRph = rph,
                                OverStandardTitle = $"违反了普通经济舱只能预订{s.DiscountLimitConfig.Discount}折及以下的标准",
                                Method = s.DiscountLimitConfig.ControlMethod
                            });
                        }
                    }

                    //判断最低价控制
                    if (s.LowPriceControlConfig != null)
                    {
                        // Uses the selection's own lowest amounts. The two price types exclude
                        // each other, and an amount equal to the lowest passes.
                        if (s.LowPriceControlConfig.LowPriceType == Shares.Enums.EnumLowPriceType.全天最低价 && fare.TotalAmount > selectedRouteAndFare.DayLowAmount)
                        {
                            overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                FareRouteIndex = fareRouteIndex,
                                FareRouteKey = selectRoute?.Key ?? "",
                                PassengerRph = rph,
                                OverStandardTitle = "违反了全天最低价的标准",
                                Method = s.LowPriceControlConfig.ControlMethod
                            });
                        }
                        else if (s.LowPriceControlConfig.LowPriceType == Shares.Enums.EnumLowPriceType.航班最低价 && fare.TotalAmount >selectedRouteAndFare.FlightLowAmount)
                        {
                            // Flight-wide lowest price; the same strict greater-than rule applies.
                            overStandards.Add(new Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem()
                            {
                                FareRouteIndex = fareRouteIndex,
                                FareRouteKey = selectRoute?.Key ?? "",
                                PassengerRph = rph,
                                OverStandardTitle = "违反了航班最低价的标准",
                                Method = s.LowPriceControlConfig.ControlMethod
                            });
                        }
                    }
                }
            }
        }
    }
}
