using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 乘机人类型：成人(>=12岁)/儿童(>=2)/婴儿(<2)。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumPassengerType
    {
        [Description("成人")]
        成人 = 0,
        Adult = 成人,
        ADT = 成人,
        出行人 = 成人,

        [Description("儿童")]
        儿童 = 1,
        Child = 儿童,
        CHD = 儿童,

        [Description("婴儿")]
        婴儿 = 2,
        Infant = 婴儿,
        INF = 婴儿
    }
}
