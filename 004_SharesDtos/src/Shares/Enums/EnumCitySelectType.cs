/*
 * Sets the destination choice scope: 0 for cities alone, 1 for cities and airports.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 目的地选择范围。
    /// </summary>
    public enum EnumCitySelectType
    {
        [Description("仅城市")]
        仅城市 = 0,

        [Description("城市和机场")]
        城市和机场 = 1
    }
}
