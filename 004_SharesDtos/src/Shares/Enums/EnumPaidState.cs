/*
 * Numbers the payment states 0 to 3; 无需支付 is numbered 2, before 已支付 at 3.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 支付状态。
    /// </summary>
    public enum EnumPaidState
    {
        [Description("未支付")]
        未支付 = 0,

        [Description("部分支付")]
        部分支付 = 1,

        [Description("无需支付")]
        无需支付 = 2,

        [Description("已支付")]
        已支付 = 3
    }
}
