/*
 * Numbers the fee kinds 0 to 4: fare, taxes, service fee, refund fee and change fee. Each
 * Description repeats its member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 费用类型。
    /// </summary>
    public enum EnumOrderFeeType
    {
        [Description("票价")]
        票价 = 0,

        [Description("税费")]
        税费 = 1,

        [Description("服务费")]
        服务费 = 2,

        [Description("退票费")]
        退票费 = 3,

        [Description("改签费")]
        改签费 = 4
    }
}
