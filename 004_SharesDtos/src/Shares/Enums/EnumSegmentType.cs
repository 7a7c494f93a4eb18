/*
 * Sets the segment kinds: 0 is domestic and the default, and 1 is international.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 航段类型。
    /// </summary>
    public enum EnumSegmentType
    {
        [Description("国内")]
        国内 = 0,

        [Description("国际")]
        国际 = 1
    }
}
