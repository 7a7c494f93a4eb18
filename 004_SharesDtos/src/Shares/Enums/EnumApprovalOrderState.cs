/*
 * Numbers the approval-order states 0 to 3, and each Description attribute repeats its member name
 * as display text.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 审批单状态。
    /// </summary>
    public enum EnumApprovalOrderState
    {
        [Description("待审批")]
        待审批 = 0,

        [Description("已通过")]
        已通过 = 1,

        [Description("已拒绝")]
        已拒绝 = 2,

        [Description("已取消")]
        已取消 = 3
    }
}
