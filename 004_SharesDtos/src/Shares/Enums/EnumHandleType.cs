using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单/申请的待处理事项。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumHandleType
    {
        [Description("无需处理")]
        无 = 0,

        [Description("等待审批")]
        需审批 = 1,
        Approval = 需审批,
        待定 = 需审批,

        [Description("等待支付")]
        需支付 = 2,
        Payment = 需支付,
        用户操作 = 需支付,
        // An order waiting for payment of its booking: the details show its buttons (pay, cancel).
        ApplyFirstTicket = 需支付,

        [Description("需补充资料")]
        需补充 = 3,

        [Description("处理中")]
        处理中 = 4,
        Increment = 处理中,

        [Description("已出票")]
        已出票 = 5,
        Ticket = 已出票
    }
}
