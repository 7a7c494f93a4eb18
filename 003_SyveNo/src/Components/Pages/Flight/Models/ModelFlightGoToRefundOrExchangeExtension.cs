/*
 * Converts an order detail into the model for the flight refund-or-exchange page. Tickets are
 * filtered by state, and a trip is kept only when its Key matches a kept ticket. Each kept trip
 * becomes a model trip, unless the previous leg stopped at the same transit airport; then it is
 * folded into the previous entry. A final pass rebuilds every trip's segment list from the kept
 * legs that share its Key.
 */
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
namespace SyveNo.Components.Pages.Flight.Models;

public static class ModelFlightGoToRefundOrExchangeExtension
{
    /// <summary>
    /// FlightTickets, FlightTrips and Passengers are enumerated without null checks, while Travels
    /// and Extended are null-checked. The model-level ApprovalId comes from the first travel record
    /// only.
    /// </summary>
    public static ModelFlightGoToRefundOrExchange ToGoToRefundOrExchangeModel(this DtoClientOrderDetail dto)
    {
        var model = new ModelFlightGoToRefundOrExchange
        {
            OrderId = dto.Id,
            OrderNo = dto.OrderNo,
            ClientId = dto.ClientId,
            ApprovalId = dto.Travels?.FirstOrDefault()?.ApprovalId,
            TravelMode = dto.TravelMode,
        };
        // Only tickets in the 已出票 or 已改签 state are offered; tickets in any other
        // state, and the legs they cover, are left out of the model.
        var availableTickets = dto.FlightTickets.Where(q => q.State is EnumOrderFlightTicketState.已出票 or EnumOrderFlightTicketState.已改签).ToList();
        // Keys link a ticket to its trip. A trip survives only if at least one kept ticket shares
        // its Key, so a trip whose tickets are all in other states is dropped.
        var availableKeys = availableTickets.Select(q => q.Key).ToList();
        var availableTrips = dto.FlightTrips.Where(q => availableKeys.Contains(q.Key)).ToList();
        // This flag is set after a leg flagged IsSameTransitAirport, so the next leg is merged
        // into the last added trip instead of starting a new one. It is false on the first pass,
        // so Trips is never empty when the merge branch indexes Count - 1.
        var isAddingTransitTrip = false;
        foreach (var trip in availableTrips)
        {
            if (!isAddingTransitTrip)
            {
                // Tickets are matched to this trip by Key. Each ticket's user, organization and
                // approval data are found by comparing the ticket Id with Travels.Key. The
                // Segments set here are replaced by the pass after the loop.
                model.Trips.Add(new ModelFlightGoToRefundOrExchange.GoToRefundOrExchangeTrip
                {
                    Key = trip.Key,
                    DepartureTime = trip.DepartureTime,

                    DepartureCityName = trip.Extended?.DepartureCityName ?? "",
                    DepartureCityCode = trip.DepartureAirport,
                    ArrivalCityCode = trip.ArrivalAirport,
                    ArrivalCityName = trip.Extended?.ArrivalCityName ?? "",
                    SegmentKey = trip.Id.ToString(),
                    FlightNO = trip.FlightNumber ?? "",
                    Segments = availableTrips.Select(n => new Shares.Dtos.DM.DtoFlightExchangeRouteRequest.DtoFlightSegment
                    {
                        ActionCode = "",
                        AircraftModel = n.ArrivalAirport
                    }).ToList(),
                    Tickets = availableTickets
                    .Where(ticket => ticket.Key == trip.Key)
                    .Select(t => new ModelFlightGoToRefundOrExchange.GoToReundOrExchangeTicket
                    {
                        PassengerName = dto.Passengers.Where(p => p.Id == t.PassengerId).FirstOrDefault()?.Name ?? "",
                        UserId = dto.Travels?.Where(p => p.Key == t.Id).FirstOrDefault()?.UserId,
                        UserOrganizationId = dto.Travels?.FirstOrDefault(q => q.Key == t.Id)?.Extended?.UserOrganizationId,
                        TicketNO = t.TicketNo ?? "",
                        TicketId = t.Id,
                        Key = t.Key,
                        ApprovalId = dto.Travels?.FirstOrDefault(q => q.Key == t.Id)?.ApprovalId,
                        ApprovalNo = dto.Travels?.FirstOrDefault(q => q.Key == t.Id)?.Extended?.ApprovalNo,
                        FareBasisCode = t.Extended?.FareBasisCode ?? ""
                    }).ToList()
                });
            }
            else
            {
                // A merged leg extends the arrival city name and code. FlightNO and DepartureTime
                // stay those of the first leg.
                model.Trips[model.Trips.Count - 1].ArrivalCityName = trip.Extended?.ArrivalCityName ?? "";
                model.Trips[model.Trips.Count - 1].ArrivalCityCode = trip.ArrivalAirport;
                // Trip Ids are concatenated with no separator, so legs with Ids A then B give the
                // merged trip the SegmentKey "AB".
                model.Trips[model.Trips.Count - 1].SegmentKey += trip.Id.ToString();
            }
            //航程中间是经停航段时
            if (trip.Extended?.IsSameTransitAirport == true)
            {
                // A null Extended counts as false, so only an explicit true causes the following
                // leg to merge.
                isAddingTransitTrip = true;
            }
            else
            {
                isAddingTransitTrip = false;
            }
        }
        // This overwrites the loop's Segments with full data for every kept leg sharing the trip's
        // Key, so a merged trip of two legs with one Key gets two segments. NeedChange is always
        // true and Type always 国内, while CabinCode and ActionCode are blank.
        model.Trips.ForEach(trip => trip.Segments = availableTrips
        .Where(q => q.Key == trip.Key)
        .Select(q => new Shares.Dtos.DM.DtoFlightExchangeRouteRequest.DtoFlightSegment
        {
            Id = q.Id,
            ActionCode = "",
            FlightNumber = q.FlightNumber ?? "",
            AircraftModel = q.Extended?.AircraftModel,
            ArrivalAirport = q.ArrivalAirport,
            CabinCode = "",
            CodeshareNumber = q.Extended?.CodeShareNumber,
            DepartureAirport = q.DepartureAirport,
            DepartureTime = q.DepartureTime,
            NeedChange = true,
            Type = EnumSegmentType.国内
        }).ToList());
        return model;
    }
}
