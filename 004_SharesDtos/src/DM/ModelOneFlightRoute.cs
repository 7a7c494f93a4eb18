/*
 * Adds a list of fares to the base route result, with the fare type taken unchanged from the
 * nested base fare.
 */
using System.Collections.Generic;
using Shares.Dtos.DM;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 1.0老报文的行程详情
    /// </summary>
    public class ModelOneFlightRoute : DtoFlightRouteRet
    {
        /// <summary>
        /// Starts as an empty list, so callers can add fares without a null check.
        /// </summary>
        public IList<ModelFlightRouteFare> Fares { get; set; } = new List<ModelFlightRouteFare>();
    }

    /// <summary>
    /// 1.0老报文的行程详情
    /// </summary>
    public class ModelFlightRouteFare : DtoFlightRouteRet.DtoFlightRouteFare
    {

    }
}
