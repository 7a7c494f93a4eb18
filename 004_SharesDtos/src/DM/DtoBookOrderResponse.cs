/*
 * Returns a booked order's ID and number, with State starting at 已订座.
 */
using Shares.Enums;
using System;

namespace Shares.Dtos.DM;

public  class DtoBookOrderResponse
{
    public Guid OrderId { get; set; }
    public string OrderNo { get; set; } = "";
    public EnumOrderState State { get; set; }= EnumOrderState.已订座;
}
