/*
 * Flags enum of travel purposes with display descriptions; 因公 | 因私 gives 3.
 */
using System;
using System.ComponentModel;

namespace Shares.Enums
{
    [Flags]
    public enum EnumTravelMode
    {
        [Description("商务出行")]
        因公 = 1,

        [Description("私人出行")]
        因私 = 2
    }
}
