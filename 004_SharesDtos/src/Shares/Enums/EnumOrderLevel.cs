/*
 * Sets the order levels: 0 is 普通, the default, and 1 is 自助预订.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 红黑单（订单等级）。
    /// </summary>
    public enum EnumOrderLevel
    {
        [Description("普通")]
        普通 = 0,

        [Description("自助预订")]
        自助预订 = 1
    }
}
