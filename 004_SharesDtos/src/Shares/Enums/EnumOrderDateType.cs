using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单查询的日期类型。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderDateType
    {
        [Description("预订日期")]
        预订日期 = 0,

        [Description("相关日期（出行日期）")]
        相关日期 = 1
    }
}
