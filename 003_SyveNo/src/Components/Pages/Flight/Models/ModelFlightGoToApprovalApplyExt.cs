/*
 * Builds one pay-one apply entry for each refund or change request in an order detail that awaits
 * approval, resolving each request's ticket ids into passenger names and trips.
 */
namespace SyveNo.Components.Pages.Flight.Models;
using Shares;
using Shares.Dtos.DM;
using Shares.Enums;
using System;
using System.Collections.Generic;
using static Shares.Dtos.DM.DtoFlightExchangeRouteRequest;

public static class ModelFlightGoToApprovalApplyExt
{
    /// <summary>
    /// Ticket ids pick the order's tickets; their PassengerId values select passengers and their
    /// Key values select trips. A request matching no ticket gets an empty name string and no
    /// trips.
    /// </summary>
    public static List<ModelFlightGoToPayOneApply> ToGoToApprovalApplysModel(this DtoClientOrderDetail dto)
    {
        // Only refund and change requests qualify; other apply types are skipped even
        // when pending.
        var types = new List<EnumTicketApplyType> { EnumTicketApplyType.退票, EnumTicketApplyType.改签 };

        // A null apply list gives an empty list, not null. Names are joined with "、", so
        // passengers A and B become "A、B".
        return dto.FlightTicketApplies?
            .Where(q => q.HandleType == EnumHandleType.需审批 && types.Contains(q.Type)).Select(apply => new ModelFlightGoToPayOneApply
            {
                Id = apply.Id,
                NO = apply.ApplyNo,
                HoldTime = apply.Extended?.HoldTime,
                Type = apply.Type,
                UnPaidAmount = apply.UnPaidAmount,
                Passengers = string.Join("、", dto!.Passengers
                            .Where(passenger => dto.FlightTickets
                            .Where(ticket => apply.TicketIds.Contains(ticket.Id))
                            .Select(ticket => ticket.PassengerId)
                            .Contains(passenger.Id))
                            .Select(passenger => passenger.Name)
                            .ToList()),
                Trips = dto!.FlightTrips
                .Where(trip => dto.FlightTickets.Where(ticket => apply.TicketIds.Contains(ticket.Id)).Select(ticket => ticket.Key).Contains(trip.Key))
                .ToList()
            })
             .ToList() ?? new List<ModelFlightGoToPayOneApply>();
    }
}
