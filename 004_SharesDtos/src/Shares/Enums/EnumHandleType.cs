/*
 * Numbers the pending-action kinds 0 to 5, so the default 0 is 无; four of the six Descriptions are
 * longer phrases than their member names.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单/申请的待处理事项。
    /// </summary>
    public enum EnumHandleType
    {
        [Description("无需处理")]
        无 = 0,

        [Description("等待审批")]
        需审批 = 1,

        [Description("等待支付")]
        需支付 = 2,

        [Description("需补充资料")]
        需补充 = 3,

        [Description("处理中")]
        处理中 = 4,

        [Description("已出票")]
        已出票 = 5
    }
}
