/*
 * Numbers the genders 0 to 2, where 0, the default, is 未知, followed by 男 as 1 and 女 as 2.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 性别。
    /// </summary>
    public enum EnumGenderType
    {
        [Description("未知")]
        未知 = 0,

        [Description("男")]
        男 = 1,

        [Description("女")]
        女 = 2
    }
}
