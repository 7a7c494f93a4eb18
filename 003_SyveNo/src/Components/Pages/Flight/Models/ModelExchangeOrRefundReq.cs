
/*
 * Request model that gathers what a flight refund or change needs. It holds the order and approval
 * identity, the chosen route and tickets, the departure and arrival cities, the flight number and
 * reason, the original departure time, and an optional new departure date.
 */
using Shares.Dtos.DM;
using Shares.Enums;
using System;
using System.Collections.Generic;

namespace SyveNo.Components.Pages.Flight.Models
{
    public class ModelExchangeOrRefundReq
    {
        public Guid ClientId { get; set; }
        public Guid OrderId { get; set; }
        public Guid? ApprovalId { get; set; }
        public EnumTravelMode TravelMode { get; set; }
        public ModelFlightGoToRefundOrExchangeCheckedRoute CheckedRoute { get; set; } = new();

        public List<ModelFlightGoToRefundOrExchangeCheckedTicket> CheckedTickets { get; set; } =[];

        public string OrderNo { get; set; } = "";
        public string DepartureCityCode { get; set; } = "";

        public string DepartureCityName { get; set; } = "";
        public string ArrivalCityCode { get; set; } = "";
        public string ArrivalCityName { get; set; } = "";

        /// <summary>
        /// Both bounds come from the local clock when the object is built: minDate is today and
        /// maxDate is six months later.
        /// </summary>
        public DateOnly minDate { get; set; } = DateOnly.FromDateTime(DateTime.Now);
        public DateOnly maxDate { get; set; } = DateOnly.FromDateTime(DateTime.Now.AddMonths(6));

        public string FlightNO { get; set; } = "";
        public string Reason { get; set; } = "";

        public DateTime SourceDepartureTime { get; set; }

        /// <summary>
        /// Stays null until a new departure date is chosen for a change.
        /// </summary>
        public DateOnly? ExchangeDepartureDate {  get; set; }
    }
}
