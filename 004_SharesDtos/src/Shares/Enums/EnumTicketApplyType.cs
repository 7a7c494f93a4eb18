using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票申请类型。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumTicketApplyType
    {
        [Description("出票")]
        出票 = 0,
        None = 出票,
        Issue = 出票,
        firstTicket = 出票,
        IDNumber = 出票,
        Half = 出票,

        [Description("退票")]
        退票 = 1,
        Refund = 退票,
        退票_机票 = 退票,

        [Description("改签")]
        改签 = 2,
        Change = 改签,
        Exchange = 改签,
        改期 = 改签,
        变更 = 改签,
        签转 = 改签,
        改签_机票 = 改签,

        [Description("线下操作")]
        线下操作 = 3,
        线下操作_机票 = 线下操作
    }
}
