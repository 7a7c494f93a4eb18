/*
 * Numbers the approval-order types 1 to 5, so the default value 0 names no member; only 国内机票 has a
 * Description that differs from its name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 审批单类型；按数字传给审批接口。
    /// </summary>
    public enum EnumApprovalOrderType
    {
        [Description("出差申请")]
        出差申请 = 1,

        [Description("国内机票预订")]
        国内机票 = 2,

        [Description("国内机票退票")]
        国内机票退票 = 3,

        [Description("国内机票改签")]
        国内机票改签 = 4,

        [Description("国内机票线下操作")]
        国内机票线下操作 = 5
    }
}
