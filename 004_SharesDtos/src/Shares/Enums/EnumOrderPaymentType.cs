/*
 * Sets the payment modes: 0 means the company pays and is the default, and 1 is personal payment.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 付款方式。
    /// </summary>
    public enum EnumOrderPaymentType
    {
        [Description("公司支付")]
        公司支付 = 0,

        [Description("个人支付")]
        个人支付 = 1
    }
}
