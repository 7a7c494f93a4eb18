using System;
using System.Collections.Generic;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 航班查询请求：每个目的地为一程
    /// </summary>
    public class DtoFlightRoute
    {
        /// <summary>
        /// 各程的出发地、目的地和日期
        /// </summary>
        public List<DtoDestination> Destinations { get; set; } = new List<DtoDestination>();

        /// <summary>
        /// 一程
        /// </summary>
        public class DtoDestination
        {
            /// <summary>
            /// 出发城市或机场三字码
            /// </summary>
            public string DepartureCode { get; set; } = "";

            /// <summary>
            /// 到达城市或机场三字码
            /// </summary>
            public string ArrivalCode { get; set; } = "";

            /// <summary>
            /// 出发日期
            /// </summary>
            public DateOnly DepartureDate { get; set; }
        }
    }
}
