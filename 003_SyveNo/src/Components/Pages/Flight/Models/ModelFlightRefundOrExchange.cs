/*
 * Plain data holders for the refund-or-exchange flow, one for a chosen route and one for a chosen
 * ticket with its passenger, organization, approval and fare-standard data. They hold no logic:
 * string properties start as empty strings and list properties as empty lists.
 */
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Components.Pages.Hotel;
using SyveNo.Services;
using Shares;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Components.Pages.Flight.Models;

/// <summary>
/// TripKey is documented as matching the ticket's trip key, which is how a checked ticket pairs
/// with its checked route. Nothing in this class enforces that match.
/// </summary>
public class ModelFlightGoToRefundOrExchangeCheckedRoute
{
    /// <summary>
    /// 和Ticket.TripKey一致
    /// </summary>
    public Guid TripKey { get; set; }
    public string FlightNO { get; set; } = "";
    public string AirlineCode { get; set; } = "";
    public DateTime DepartureTime { get; set; }
    public string SegmentKey { get; set; } = "";
    public string DepartureCityCode { get; set; } = "";
    public string DepartureCityName { get; set; } = "";
    public string ArrivalCityCode { get; set; } = "";
    public string ArrivalCityName { get; set; } = "";
    /// <summary>
    /// 展示用，不作为提交数据
    /// </summary>
    public List<Shares.Dtos.DM.DtoFlightExchangeRouteRequest.DtoFlightSegment> Segments { get; set; } = [];
}

/// <summary>
/// TicketId identifies the ticket itself, and Key is a separate Guid. The nullable ids UserId,
/// DepartmentId, UserOrganizationId and ApprovalId stay null unless assigned.
/// </summary>
public class ModelFlightGoToRefundOrExchangeCheckedTicket
{
    /// <summary>
    /// 机票ID
    /// </summary>
    public Guid TicketId { get; set; }
    public Guid Key { get; set; }
    public Guid? UserId { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid? UserOrganizationId { get; set; }
    public Guid? ApprovalId { get; set; }
    public string TicketNo { get; set; } = "";
    public string CabinCode { get; set; } = "";
    public string PassengerName { get; set; } = "";
    /// <summary>
    /// 标准配置
    /// </summary>
    public List<DtoDomesticFlightStandardConfigInfo> FlightStandards { get; set; } = [];
    /// <summary>
    /// 超标项
    /// </summary>
    public List<Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem> OverStandards { get; set; } = [];
    /// <summary>
    /// ApprovalNo and FareBasisCode default to empty strings, so readers get "" rather than null
    /// unless a caller assigns null explicitly.
    /// </summary>
    public string ApprovalNo { get; set; } = "";
    public string FareBasisCode { get; set; } = "";
}
