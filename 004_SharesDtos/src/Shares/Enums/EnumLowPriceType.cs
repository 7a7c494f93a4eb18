using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 低价管控方式。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumLowPriceType
    {
        [Description("全天最低价")]
        全天最低价 = 1,
        AllDay = 全天最低价,
        DayLowPice = 全天最低价,

        [Description("前后时段航班最低价")]
        航班最低价 = 2,
        Flight = 航班最低价,
        FlightLowPice = 航班最低价
    }
}
