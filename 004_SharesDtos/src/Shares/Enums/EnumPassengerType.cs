/*
 * Numbers the passenger types: 0 is adult and the default, 1 is child and 2 is infant. Each
 * Description repeats its name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 乘机人类型：成人(>=12岁)/儿童(>=2)/婴儿(<2)。
    /// </summary>
    public enum EnumPassengerType
    {
        [Description("成人")]
        成人 = 0,

        [Description("儿童")]
        儿童 = 1,

        [Description("婴儿")]
        婴儿 = 2
    }
}
