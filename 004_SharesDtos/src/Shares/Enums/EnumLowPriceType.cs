/*
 * Numbers the low-fare control modes from 1, so the default value 0 matches no member.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 低价管控方式。
    /// </summary>
    public enum EnumLowPriceType
    {
        [Description("全天最低价")]
        全天最低价 = 1,

        [Description("前后时段航班最低价")]
        航班最低价 = 2
    }
}
