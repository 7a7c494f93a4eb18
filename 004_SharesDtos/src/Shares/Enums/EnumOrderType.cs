using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单类型。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderType
    {
        [Description("机票")]
        机票 = 1,
        Flight = 机票,
        OfficialBusiness = 机票,

        [Description("酒店")]
        酒店 = 2,

        [Description("火车票")]
        火车票 = 3
    }
}
