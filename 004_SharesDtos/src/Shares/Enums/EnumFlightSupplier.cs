/*
 * Lists the flight suppliers, with BSP as the single member and as the default value 0.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 机票供应商。
    /// </summary>
    public enum EnumFlightSupplier
    {
        [Description("BSP")]
        BSP = 0
    }
}
