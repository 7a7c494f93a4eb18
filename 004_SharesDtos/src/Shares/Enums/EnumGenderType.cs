using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 性别。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumGenderType
    {
        [Description("未知")]
        未知 = 0,
        Unknow = 未知,
        Unknown = 未知,

        [Description("男")]
        男 = 1,
        Male = 男,
        Man = 男,

        [Description("女")]
        女 = 2,
        Female = 女,
        Woman = 女
    }
}
