using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 审批单状态。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumApprovalOrderState
    {
        [Description("待审批")]
        待审批 = 0,
        Pending = 待审批,

        [Description("已通过")]
        已通过 = 1,
        Passed = 已通过,

        [Description("已拒绝")]
        已拒绝 = 2,
        Rejected = 已拒绝,

        [Description("已取消")]
        已取消 = 3,
        Canceled = 已取消
    }
}
