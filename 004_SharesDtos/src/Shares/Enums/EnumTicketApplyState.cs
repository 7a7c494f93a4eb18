/*
 * Numbers the ticket application states 0 to 5, where 0, the default, means nothing to handle, and
 * 已拒绝 (5) is numbered after 已取消 (4).
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票申请状态。
    /// </summary>
    public enum EnumTicketApplyState
    {
        [Description("无需处理")]
        无需处理 = 0,

        [Description("待审批")]
        待审批 = 1,

        [Description("处理中")]
        处理中 = 2,

        [Description("已完成")]
        已完成 = 3,

        [Description("已取消")]
        已取消 = 4,

        [Description("已拒绝")]
        已拒绝 = 5
    }
}
