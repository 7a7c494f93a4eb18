using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 目的地选择范围。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumCitySelectType
    {
        [Description("仅城市")]
        仅城市 = 0,

        [Description("城市和机场")]
        城市和机场 = 1,
        CityAndAirport = 城市和机场
    }
}
