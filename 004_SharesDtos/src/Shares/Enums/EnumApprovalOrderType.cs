using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 审批单类型；按数字传给审批接口。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumApprovalOrderType
    {
        [Description("出差申请")]
        出差申请 = 1,
        Travel = 出差申请,

        [Description("国内机票预订")]
        国内机票 = 2,
        Flight = 国内机票,

        [Description("国内机票退票")]
        国内机票退票 = 3,
        DomesticAirTicketRefund = 国内机票退票,

        [Description("国内机票改签")]
        国内机票改签 = 4,
        DomesticAirTicketChangeAgreement = 国内机票改签,
        改签申请 = 国内机票改签,

        [Description("国内机票线下操作")]
        国内机票线下操作 = 5,
        DomesticAirTicketOfflineOperation = 国内机票线下操作
    }
}
