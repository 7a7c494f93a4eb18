/*
 * Numbers the order kinds from 1 (flight, hotel, train), so the default value 0 matches no member.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 订单类型。
    /// </summary>
    public enum EnumOrderType
    {
        [Description("机票")]
        机票 = 1,

        [Description("酒店")]
        酒店 = 2,

        [Description("火车票")]
        火车票 = 3
    }
}
