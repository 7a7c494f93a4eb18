/*
 * Sets the trip kinds: 0 is one-way and the default, and 1 is the round trip.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 航程类型。
    /// </summary>
    public enum EnumOrderFlightTripType
    {
        [Description("单程")]
        单程 = 0,

        [Description("往返")]
        往返 = 1
    }
}
