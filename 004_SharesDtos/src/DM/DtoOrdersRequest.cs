/*
 * Carries paging and filters for an order list query, defaulting to page 1 of size 10, 机票 orders,
 * the 本人 data range and IsDomestic true. The nullable filters start null, and OrderDateType,
 * having no initializer, takes its enum's zero value.
 */
using Shares.Enums;

namespace Shares.Dtos.DM;

/// <summary>
/// 查询订单列表参数
/// </summary>
public class DtoOrdersRequest
{
    public int PageSize { get; set; } = 10;

    public int PageNum { get; set; } = 1;
    public List<Guid>? DepartmentList { get; set; }
    public EnumOrderType? OrderType { get; set; } = EnumOrderType.机票;

    public EnumTravelMode? TravelMode { get; set; }
    /// <summary>
    /// 默认本人数据(全部(平台数据)、本人(自己)、本组织(自己下级)、本单位(自己同级))
    /// </summary>
    public EnumDataRange DataRange { get; set; } = EnumDataRange.本人;
    public EnumOrderDateType OrderDateType { get; set; }

    public DateTimeOffset? BeginDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }

    public string? OrderNo { get; set; }

    public List<EnumOrderState>? OrderStates { get; set; }
    public string? PassengerName { get; set; }
    public string? TicketNo { get; set; }
    public string? FlightNumber { get; set; }

    /// <summary>
    /// 应该是筛国际多交易
    /// </summary>
    public bool IsDomestic { get; set; } = true;
}
