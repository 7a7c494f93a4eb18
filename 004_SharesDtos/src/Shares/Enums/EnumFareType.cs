/*
 * Sets the fare kinds, 0 plain and 1 combined, and each Description adds 运价 to the short name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 运价类型。
    /// </summary>
    public enum EnumFareType
    {
        [Description("普通运价")]
        普通 = 0,

        [Description("组合运价")]
        组合 = 1
    }
}
