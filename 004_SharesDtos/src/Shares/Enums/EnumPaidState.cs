using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 支付状态。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumPaidState
    {
        [Description("未支付")]
        未支付 = 0,
        NonPayment = 未支付,

        [Description("部分支付")]
        部分支付 = 1,

        [Description("无需支付")]
        无需支付 = 2,

        [Description("已支付")]
        已支付 = 3,
        完全支付 = 已支付,
        Paid = 已支付
    }
}
