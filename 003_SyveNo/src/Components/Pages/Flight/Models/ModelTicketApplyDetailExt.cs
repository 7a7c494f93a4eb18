/*
 * Builds the page's detail model for a ticket apply from its DTO. Scalar fields are assigned one
 * to one, and flight trips are grouped into numbered routes. Passengers are filtered to those
 * holding a ticket in the apply, and each carries its tickets plus the fees keyed by ticket id.
 * Routes, trips and passengers are numbered from 1 in DTO order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveNo.Components.Pages.Flight.Models;

public static class ModelTicketApplyDetailExt
{
    /// <summary>
    /// DtoTicketApplyDetail 转换为 ModelTicketApplyDetail
    /// </summary>
    /// <param name="dto">DtoTicketApplyDetail 对象</param>
    /// <returns></returns>
    public static ModelTicketApplyDetail ToDetailsModel(this Shares.Dtos.DM.DtoTicketApplyDetail dto)
    {
        var model = new ModelTicketApplyDetail();

        model.ApplyNo = dto.ApplyNo;
        model.ApplyTime = dto.ApplyTime;
        model.Amount = dto.Amount;
        model.ApproveType = dto.ApproveType;
        model.Attachments = dto.Attachments;
        model.HandleType = dto.HandleType;
        model.Message = dto.Message;
        model.Id = dto.Id;
        model.IsVoluntary = dto.IsVoluntary;
        model.OrderId = dto.OrderId;
        model.OrderNo = dto.OrderNo;
        model.OwnerId = dto.OwnerId;
        model.OwnerName = dto.OwnerName;
        model.PaidAmount = dto.PaidAmount;
        model.PaidState = dto.PaidState;
        model.PaidStateName = dto.PaidStateName;
        model.Payable = dto.Payable;
        model.ProcessedTime = dto.ProcessedTime;
        model.State = dto.State;
        model.StateName = dto.StateName;
        model.Type = dto.Type;
        model.TypeName = dto.TypeName;
        model.UnpaidAmount = dto.UnpaidAmount;
        model.Reason = dto.Reason;

        // isSameTransitAirport holds the previous trip's flag, which decides whether the next trip
        // joins the current route.
        int routeIndex = 1;
        int tripIndex = 1;
        bool isSameTransitAirport = false;

        var applyTickets = dto.FlightTickets;

        foreach (var dtoTrip in dto.FlightTrips)
        {
            // A new route starts on the first trip and after any trip whose flag is not true, and
            // trip numbering restarts at 1. Example: with flags true, false, null, route 1 gets
            // trips 1 and 2, then route 2 gets trip 1.
            if (isSameTransitAirport == false)
            {
                model.FlightRoutes.Add(new ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute
                {
                    RouteIndex = routeIndex++,
                });
                tripIndex = 1;
            }
        
            // Appending to the last route works because the first iteration always creates one.
            model.FlightRoutes[model.FlightRoutes.Count - 1].FlightTrips.Add(new ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute.ModelFlightOrderDetailsFlightTrip
            {
                TripIndex = tripIndex++,
                DtoFlightTrip = dtoTrip,
            });

            // A null Extended counts as false, so the next trip opens a new route.
            isSameTransitAirport = dtoTrip.Extended?.IsSameTransitAirport == true;
        }

        // A passenger holding several tickets appears here once per ticket, but the list is only
        // used for membership tests.
        List<Guid> applyPassengerIds = applyTickets.Select(ticket => ticket.PassengerId).ToList();

        int passengerIndex = 1;

        // Passengers keep DTO order and are numbered from 1. Passengers with no ticket in this
        // apply are left out.
        dto.Passengers.Where(passenger => applyPassengerIds.Contains(passenger.Id)).ToList()
            .ForEach(dtoPassenger =>
            {
                model.Passengers.Add(new ModelFlightOrderDetails.ModelFlightOrderDetailsApply.
                    ModelFlightOrderDetailsPassenger
                {
                    DtoPassenger = dtoPassenger,
                    Index = passengerIndex++,
                    Tickets = applyTickets
                        .Where(ticket => ticket.PassengerId == dtoPassenger.Id)
                        .Select(dtoTicket =>
                            new ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsPassenger.
                                ModelFlightOrderDetailsTicket
                                {
                                    DtoTicket = dtoTicket,
                                    DtoFees = dto.Fees.Where(fee => fee.Key == dtoTicket.Id).ToList(),
                                })
                        .ToList()
                });
            });

        return model;
    }
}
