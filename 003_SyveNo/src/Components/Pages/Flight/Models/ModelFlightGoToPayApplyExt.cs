/*
 * Turns an order detail into one pending-payment row per matching ticket application. Each row
 * carries the application's amount and hold time, the names of the passengers it covers and the
 * trips it touches.
 */
using SyveNo.Components.Pages.Flight.Models;
using Shares;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Components.Pages.Flight.Models
{
    /// <summary>
    /// One pending-payment row, built from a single ticket application.
    /// </summary>
    public class ModelFlightGoToPayOneApply
    {
        public Guid Id { get; set; }
        public EnumTicketApplyType Type { get; set; }
        public string NO { get; set; } = "";
        public decimal UnPaidAmount { get; set; }
        public DateTimeOffset? HoldTime { get; set; }
        public string Passengers { get; set; } = "";
        public List<DtoClientOrderDetail.DtoClientOrderFlightTrip> Trips { get; set; } = [];
    }

    public static class ModelFlightGoToPayApplyExt
    {

        /// <summary>
        /// Builds the pending-payment list from the order's user-initiated refund (退票) and change (改签)
        /// applications. Other types and other handle types are left out.
        /// </summary>
        public static List<ModelFlightGoToPayOneApply> ToGoToPayApplysModel(this DtoClientOrderDetail dto)
        {
            var payApplyTypes = new List<EnumTicketApplyType>()
            {
                 EnumTicketApplyType.退票,
                 EnumTicketApplyType.改签,
             };

            // If FlightTicketApplies is null, list stays null and the method returns an empty list
            // instead.
            var list = dto.FlightTicketApplies?.Where(q => q.HandleType == EnumHandleType.需支付 && payApplyTypes.Contains(q.Type)).Select(apply =>
            {
                // Passengers joins, with "、" and in dto.Passengers order, the names of the
                // passengers who hold a ticket listed in apply.TicketIds. For example, tickets
                // owned by A and B give "A、B". Trips keeps the trips whose Key matches any of
                // those tickets' Keys.
                return new ModelFlightGoToPayOneApply()
                {
                    Id = apply.Id,
                    NO = apply.ApplyNo,
                    Type = apply.Type,
                    UnPaidAmount = apply.UnPaidAmount,
                    HoldTime = apply.Extended?.HoldTime,
                    //乘机人
                    Passengers = string.Join("、", dto.Passengers.Where(passenger =>
                        dto.FlightTickets.Where(ticket => apply.TicketIds.Contains(ticket.Id)).Select(ticket => ticket.PassengerId).Contains(passenger.Id)
                    ).Select(passenger => passenger.Name).ToList()),
                    Trips = dto.FlightTrips.Where(trip =>
                        dto.FlightTickets.Where(ticket => apply.TicketIds.Contains(ticket.Id)).Select(ticket => ticket.Key).Contains(trip.Key)
                    ).ToList() ?? [],
                };
            }).ToList();

            return list ?? [];
        }
    }
}
