/*
 * Numbers the order states 0 to 5: booking seats, booked, issuing, issued, cancelled and voided.
 * Each Description repeats its member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单状态。
    /// </summary>
    public enum EnumOrderState
    {
        [Description("订座中")]
        订座中 = 0,

        [Description("已订座")]
        已订座 = 1,

        [Description("出票中")]
        出票中 = 2,

        [Description("已出票")]
        已出票 = 3,

        [Description("已取消")]
        已取消 = 4,

        [Description("已作废")]
        已作废 = 5
    }
}
