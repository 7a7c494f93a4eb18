using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 红黑单（订单等级）。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumOrderLevel
    {
        [Description("普通")]
        普通 = 0,
        Normal = 普通,

        [Description("自助预订")]
        自助预订 = 1,
        SelfBook = 自助预订,
        OrderLevel1 = 自助预订
    }
}
