using System;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 改签航班查询的航段定义
    /// </summary>
    public class DtoFlightExchangeRouteRequest
    {
        /// <summary>
        /// 原订单中的一个航段；NeedChange 为 true 的航段改签
        /// </summary>
        public class DtoFlightSegment
        {
            /// <summary>
            /// 订单行程ID
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 航段行动代码
            /// </summary>
            public string ActionCode { get; set; } = "";

            public string FlightNumber { get; set; } = "";

            /// <summary>
            /// 机型
            /// </summary>
            public string? AircraftModel { get; set; }

            public string? CodeshareNumber { get; set; }

            /// <summary>
            /// 出发机场三字码
            /// </summary>
            public string DepartureAirport { get; set; } = "";

            /// <summary>
            /// 到达机场三字码
            /// </summary>
            public string ArrivalAirport { get; set; } = "";

            public string CabinCode { get; set; } = "";

            /// <summary>
            /// 起飞时间（当地）
            /// </summary>
            public DateTime DepartureTime { get; set; }

            /// <summary>
            /// 是否改签此航段
            /// </summary>
            public bool NeedChange { get; set; }

            /// <summary>
            /// 国内/国际
            /// </summary>
            public EnumSegmentType Type { get; set; }
        }
    }
}
