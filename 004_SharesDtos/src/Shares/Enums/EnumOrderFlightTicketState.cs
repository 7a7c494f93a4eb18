using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票状态。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderFlightTicketState
    {
        [Description("预订中")]
        预订中 = 0,

        [Description("已出票")]
        已出票 = 1,
        正常 = 已出票,
        ticket = 已出票,
        Flowning = 已出票,

        [Description("已改签")]
        已改签 = 2,
        join = 已改签,
        RefundSuccess = 已改签,

        [Description("已退票")]
        已退票 = 3,

        [Description("已取消")]
        已取消 = 4
    }
}
