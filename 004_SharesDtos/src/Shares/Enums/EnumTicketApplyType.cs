/*
 * Numbers the ticket application kinds 0 to 3: issue, refund, change and offline handling. Each
 * Description repeats its member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票申请类型。
    /// </summary>
    public enum EnumTicketApplyType
    {
        [Description("出票")]
        出票 = 0,

        [Description("退票")]
        退票 = 1,

        [Description("改签")]
        改签 = 2,

        [Description("线下操作")]
        线下操作 = 3
    }
}
