/*
 * Sets the booking scope: 0 books for oneself and is the default, and 1 books for someone else.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 预订范围。
    /// </summary>
    public enum EnumOrderScope
    {
        [Description("本人")]
        本人 = 0,

        [Description("他人")]
        他人 = 1
    }
}
