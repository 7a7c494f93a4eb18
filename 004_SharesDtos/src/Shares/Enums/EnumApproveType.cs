/*
 * Numbers the approval modes 0 to 2, where 0, the default, means no approval is needed.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 审批类型。
    /// </summary>
    public enum EnumApproveType
    {
        [Description("无需审批")]
        无需审批 = 0,

        [Description("线上审批")]
        线上审批 = 1,

        [Description("线下审批")]
        线下审批 = 2
    }
}
