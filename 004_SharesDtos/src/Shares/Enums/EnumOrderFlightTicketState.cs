/*
 * Numbers the ticket states 0 to 4: booking, issued, changed, refunded and cancelled. Each
 * Description repeats its member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票状态。
    /// </summary>
    public enum EnumOrderFlightTicketState
    {
        [Description("预订中")]
        预订中 = 0,

        [Description("已出票")]
        已出票 = 1,

        [Description("已改签")]
        已改签 = 2,

        [Description("已退票")]
        已退票 = 3,

        [Description("已取消")]
        已取消 = 4
    }
}
