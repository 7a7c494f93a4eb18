/*
 * Builds the request for a ticket exchange application from the flight page's shared state, the
 * booker and the submitted form. Order, checked tickets, reason, travel mode and approval come
 * from flightState.ExchangeRq, and flight segments come from the route and fare picked in each
 * entry of flightState.SearchRss. Each checked ticket adds one travel entry, carrying any
 * over-standard reason from the form.
 */
using BlazorComponent;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.State;
using Shares;
using Shares.Dtos.DM;
using Shares.Dtos.DM.Extend;
using Shares.Enums;

namespace SyveNo.Models
{
    public static class ModelFlightExchangeApplyExtension
    {
        /// <summary>
        /// Callers must set flightState.ExchangeRq, flightState.SearchRss and
        /// booker.CurrentOrganization, because they are dereferenced without null checks.
        /// </summary>
        public static DtoCreateTicketExchangeApplyReq ToDto(this ModelFlightExchangeApply form, ModelUserInfo booker, FlightStateContainer flightState)
        {
            var dto = new DtoCreateTicketExchangeApplyReq
            {
                OrderId = flightState.ExchangeRq.OrderId,
                Type = EnumTicketApplyType.改签,
            };
            flightState.ExchangeRq.CheckedTickets.ForEach(ct => dto.FlightTicketKeys.Add(ct.TicketId));
            dto.Reason = flightState.ExchangeRq.Reason;

            // RouteKey and FareBasisCode come only from the first search result; with nothing
            // selected, RouteKey becomes "" and FareBasisCode stays null.
            dto.ApplyNumber = new DtoCreateTicketExchangeApplyReqApplyNumber
            {
                TravelMode = flightState.ExchangeRq.TravelMode,

                UserCode = booker.UserName,
                UserName = booker.Name,
                RouteKey = flightState.SearchRss?.FirstOrDefault()?.SelectedRouteAndFare?.SelectedRoute?.Key ?? "",
                FareBasisCode = flightState.SearchRss?.FirstOrDefault()?.SelectedRouteAndFare?.SelectedFare?.FareBasisCode,
                IsVoluntary = true,
                ApprovalId = flightState.ExchangeRq.ApprovalId,
                Policy = new DtoCreateTicketExchangeApplyReqApplyNumberPolicy
                {
                    UserOrganizationId = booker.CurrentOrganization.Id
                }
            };


            dto.FlightSegments = new List<DtoBookOrderRequest.DtoPolicySegment>();

            // rph runs over all search results, giving each segment a unique 1-based number, while
            // combinedNumber is shared by the flights of one result; results with 2 and 1 flights
            // give Rph 1,2,3 and CombinedNumber "1","1","2".
            var rph = 0;
            int combinedNumber = 0;
            foreach (var rs in flightState.SearchRss)
            {
                combinedNumber++;
                // index restarts per result, so approval city overrides touch only that route's
                // first departure and last arrival.
                var index = 0;

                rs.SelectedRouteAndFare?.SelectedRoute?.Flights.ForEach(flight =>
                {
                    var fare = rs.SelectedRouteAndFare?.SelectedFare;
                    // The fare basis is matched by FlightRph equal to the flight Id; with no match
                    // the cabin fields stay null and amounts fall to 0.
                    var fareBasis = rs.SelectedRouteAndFare?.SelectedFare?.FareBasises.Where(fb => fb.FlightRph == flight.Id).FirstOrDefault();
                    // For a route A→B→C with approval cities X and Y, the segments become X→B and
                    // B→Y; a blank approval city keeps the flight's own city.
                    dto.FlightSegments.Add(new DtoBookOrderRequest.DtoPolicySegment
                    {
                        FareRouteKey = rs.SelectedRouteAndFare?.SelectedRoute?.Key ?? "",

                        DepartureCityId = string.IsNullOrWhiteSpace(rs.SelectedRouteAndFare?.DepartureCityIdInApproval) || index != 0 ? flight.DepartureCityId : rs.SelectedRouteAndFare.DepartureCityIdInApproval,
                        ArrivalCityId = string.IsNullOrWhiteSpace(rs.SelectedRouteAndFare?.ArrivalCityIdInApproval) || index != rs.SelectedRouteAndFare!.SelectedRoute!.Flights.Count() - 1 ? flight.ArrivalCityId : rs.SelectedRouteAndFare.ArrivalCityIdInApproval,
                        ArrivalAirport = flight.ArrivalAirport,
                        ArrivalTime = flight.ArrivalTime,
                        ArrivalUtcTime = flight.ArrivalUtcTime,
                        CabinCode = fareBasis?.CabinCode,
                        CabinLevel = fareBasis?.CabinLevel,
                        CodeShareNumber = flight.CodeShareFlight?.FlightNumber,
                        CombinedNumber = combinedNumber.ToString(),
                        DepartureAirport = flight.DepartureAirport,
                        DepartureTime = flight.DepartureTime,
                        DepartureUtcTime = flight.DepartureUtcTime,
                        FareExtended = new FlightTripFareExtend
                        {
                            AccountCode = fare?.AccountCode,
                            Amount = fareBasis?.Amount ?? 0,
                            BasicFare = fareBasis?.BasicFare ?? 0,
                            Commission = fareBasis?.Commission ?? 0,
                            Discount = fareBasis?.Discount ?? 0,
                            FareBasisCode = fare?.FareBasisCode,
                            IsAgreement = fare?.IsAgreemnt ?? false
                        },
                        FlightNumber = flight.FlightNumber,
                        Rph = ++rph,
                        Tpm = flight.Tpm,
                        LowestFareExtended = new FlightTripLowestFareExtend
                        {
                            Amount = index == 0 ? rs?.SelectedRouteAndFare?.DayLowAmount ?? 0 : 0,
                            CurrentAmount = index == 0 ? rs?.SelectedRouteAndFare?.FlightLowAmount ?? 0 : 0,
                        }
                    });

                    // Incremented after the segment is added, so the first flight sees index 0 and
                    // alone carries the day and flight lowest amounts.
                    ++index;
                });
            }

            // ViolationPolicy joins each over-standard's title and method with ';'.
            // ViolationReason is empty when there are none; otherwise it is the chosen option, or
            // the free-text reason when the option equals the literal compared below.
            foreach (var ct in flightState.ExchangeRq.CheckedTickets)
            {
                dto.Travels.Add(new DtoCreateTicketExchangeApplyReqTicketTravel
                {
                    TicketKey = ct.Key,
                    UserId = ct.UserId,
                    PassengerName = ct.PassengerName,
                    Extended = new DtoCreateTicketExchangeApplyReqTicketTravel.DtoTravelExtend
                    {
                        UserOrganizationId = ct.UserOrganizationId,
                        ViolationPolicy = string.Join(';', ct.OverStandards.Select(os => os.OverStandardTitle + os.Method.ToString())),

                        // 违反差标的原因
                        ViolationReason = ct.OverStandards.Any() ? form.OverStandardReasonValue != "其他" ? form.OverStandardReasonValue : form.OverStandardReason : ""
                    }
                });
            }

            return dto;
        }
    }
}
