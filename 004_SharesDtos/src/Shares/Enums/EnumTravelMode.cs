using System;
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// Values are distinct bits, so both purposes can combine as 3.
    /// </summary>
    [Flags]
    public enum EnumTravelMode
    {
        // Other names the app uses for business travel. [Flags] formatting gives the last name declared
        // for a value, so they come before 因公 and ToString still gives 因公.
        Business = 因公,
        Busines = 因公,
        BusinessTrip = 因公,
        差旅 = 因公,
        Ota = 因公,
        B2B = 因公,
        Domestic = 因公,
        国内机票出行 = 因公,
        OneWay = 因公,
        私务 = 因公,

        [Description("商务出行")]
        因公 = 1,

        // Other names the app uses for private travel; before 因私 for the same reason.
        Personal = 因私,
        Private = 因私,

        [Description("私人出行")]
        因私 = 2
    }
}
