using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单状态。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderState
    {
        [Description("订座中")]
        订座中 = 0,
        Created = 订座中,

        [Description("已订座")]
        已订座 = 1,
        Payed = 已订座,

        [Description("出票中")]
        出票中 = 2,
        PaidLoading = 出票中,
        Shipping = 出票中,
        Pending = 出票中,

        [Description("已出票")]
        已出票 = 3,
        Completed = 已出票,
        Confirmed = 已出票,

        [Description("已取消")]
        已取消 = 4,
        Cancelled = 已取消,
        Canceled = 已取消,

        [Description("已作废")]
        已作废 = 5,
        Abadon = 已作废
    }
}
