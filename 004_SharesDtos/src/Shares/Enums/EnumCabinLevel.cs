/*
 * Numbers the cabin classes 0 to 3, from economy up to first class, and each Description repeats
 * the member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 舱位等级。
    /// </summary>
    public enum EnumCabinLevel
    {
        [Description("经济舱")]
        经济舱 = 0,

        [Description("超级经济舱")]
        超级经济舱 = 1,

        [Description("公务舱")]
        公务舱 = 2,

        [Description("头等舱")]
        头等舱 = 3
    }
}
