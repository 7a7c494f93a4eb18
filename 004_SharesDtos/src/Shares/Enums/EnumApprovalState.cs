/*
 * Numbers the travel-approval states 0 to 3 with the same numbers and Description texts as
 * EnumApprovalOrderState, but as a separate type.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 差旅审批（出差申请）状态。
    /// </summary>
    public enum EnumApprovalState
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
