using System.Collections.Generic;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 改签航班查询结果
    /// </summary>
    public class DtoFlightExchangeRouteRes
    {
        /// <summary>
        /// 可改签的行程，运价带改签差价
        /// </summary>
        public List<ModelOneFlightRoute> FlightExchangeRoutes { get; set; } = new List<ModelOneFlightRoute>();
    }
}
