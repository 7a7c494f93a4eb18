using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票供应商。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumFlightSupplier
    {
        [Description("BSP")]
        BSP = 0,
        Bsp = BSP
    }
}
