/*
 * Sets the order channels: 0 is the website and the default, and 1 is the Android app.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 下单方式。
    /// </summary>
    public enum EnumOrderChannel
    {
        [Description("网站")]
        网站 = 0,

        [Description("安卓App")]
        安卓 = 1
    }
}
