using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 航段类型。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumSegmentType
    {
        [Description("国内")]
        国内 = 0,
        Domestic = 国内,

        [Description("国际")]
        国际 = 1
    }
}
