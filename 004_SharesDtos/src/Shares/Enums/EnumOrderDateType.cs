/*
 * Sets the date kinds for order queries: 0 is the booking date and 1 is the travel-related date.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单查询的日期类型。
    /// </summary>
    public enum EnumOrderDateType
    {
        [Description("预订日期")]
        预订日期 = 0,

        [Description("相关日期（出行日期）")]
        相关日期 = 1
    }
}
