using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 下单方式。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderChannel
    {
        [Description("网站")]
        网站 = 0,
        Website = 网站,

        [Description("安卓App")]
        安卓 = 1,
        Android = 安卓,
        DiyBook = 安卓
    }
}
