/*
 * Describes one order as a list row: amounts with paid state, display names for type, travel mode
 * and state, contact and passenger text, and flight summaries. The enum fields State and PaidState
 * are each paired with a name string for display. PaidInAmount and UnPaidInAmount are plain stored
 * values, not derived from TotalAmount in this class.
 */
using Shares.Enums;
using System.Text.Json.Serialization;

namespace Shares.Dtos.DM;

public class DtoOneOrder
{
    public Guid Id { get; set; }

    public string OrderNo { get; set; } = "";

    /// <summary>
    /// 总价(支付方式为个人自费时为本币(CNY)，其他的都原币)
    /// </summary>
    public decimal TotalAmount { get; set; }

    /// <summary>
    /// 已付总金额(对公+个人)
    /// </summary>
    public decimal PaidInAmount { get; set; }

    /// <summary>
    /// 未付总金额(对公+个人)
    /// </summary>
    public decimal UnPaidInAmount { get; set; }

    /// <summary>
    /// <br><see cref="EnumPaidState.未支付"/> = 0
    /// <br><see cref="EnumPaidState.部分支付"/> = 1
    /// <br><see cref="EnumPaidState.已支付"/> = 3
    /// </summary>
    public EnumPaidState PaidState { get; set; }
    /// <summary>
    /// PaidStateName, TypeName, TravelModeName, StateName and PassengerNames start empty, while
    /// ContactName, ContactMobile, flightTicketApplyTypeName and the flight summary strings other
    /// than DepartureTime start null.
    /// </summary>
    public string PaidStateName { get; set; } = "";

    public string TypeName { get; set; } = "";

    /// <summary>
    /// 比如"ET机票(淘宝)"
    /// </summary>
    public string flightTicketApplyTypeName { get; set; }

    public string TravelModeName { get; set; } = "";
    public DateTimeOffset CreateTime { get; set; }
    public EnumOrderState State { get; set; }
    public string StateName { get; set; } = "";
    public string ContactName { get; set; }
    public string ContactMobile { get; set; }

    public string PassengerNames { get; set; } = "";

    /// <summary>
    /// System.Text.Json leaves FlightTrips out of input and output, so clients see flight data
    /// through the string fields FlightNumbers, DepartureTime, Routes and CabinCodes.
    /// </summary>
    [JsonIgnore]
    public IList<DtoOneOrderFlightTrip>? FlightTrips { get; set; }

    public string FlightNumbers { get; set; }
    public string DepartureTime { get; set; } = "";
    public string Routes { get; set; }
    public string CabinCodes { get; set; }
    public string RouteTypeName { get; set; }

    /// <summary>
    /// Each trip keeps the departure moment in three shapes: LocalDepartureTime with its offset,
    /// plus DepartureDate and DepartureTime as separate date and time parts.
    /// </summary>
    public class DtoOneOrderFlightTrip
    {
        /// <summary>
        /// OrderFlightTrip.FlightNumber
        /// </summary>
        public string? FlightNumber { get; set; }
        /// <summary>
        /// OrderFlightTrip.DepartureCityName
        /// </summary>

        public string? DepartureCityName { get; set; }
        /// <summary>
        /// OrderFlightTrip.ArrivalCityName
        /// </summary>

        public string? ArrivalCityName { get; set; }
        /// <summary>
        /// OrderFlightTrip.LocalTime
        /// </summary>
        public DateTimeOffset LocalDepartureTime { get; set; }
        /// <summary>
        /// OrderFlightTrip.LocalTime
        /// </summary>
        public DateOnly DepartureDate { get; set; }
        /// <summary>
        /// OrderFlightTrip.LocalTime
        /// </summary>
        public TimeOnly DepartureTime { get; set; }
        /// <summary>
        /// OrderFlightTrip.CabinCode
        /// </summary>
        public string? CabinCode { get; set; }
        /// <summary>
        /// OrderFlightTrip.Type
        /// </summary>
        public EnumOrderFlightTripType Type { get; set; }
    }
}
