using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 付款方式。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderPaymentType
    {
        [Description("公司支付")]
        公司支付 = 0,
        Corporate = 公司支付,

        [Description("个人支付")]
        个人支付 = 1
    }
}
