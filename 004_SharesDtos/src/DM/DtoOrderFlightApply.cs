using System;
using System.Collections.Generic;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 订单机票改签查询请求
    /// </summary>
    public class DtoOrderFlightExchangeSearchReq
    {
        /// <summary>
        /// 去程出发日期，年月日
        /// </summary>
        public DateOnly DepartureDate { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public Guid ClientId { get; set; }

        /// <summary>
        /// 客户下机票列表
        /// </summary>
        public List<DtoOrderFlightExchangeSearchReqTicket> Tickets { get; set; } = new List<DtoOrderFlightExchangeSearchReqTicket>();

        /// <summary>
        /// 需要改签的行程列表
        /// </summary>
        public List<DtoOrderFlightExchangeSearchReqTicketTrip> Trips { get; set; } = new List<DtoOrderFlightExchangeSearchReqTicketTrip>();
    }

    /// <summary>
    /// A ticket chosen for the exchange search, sent by ID with its client ticket number.
    /// </summary>
    public class DtoOrderFlightExchangeSearchReqTicket
    {
        /// <summary>
        /// 机票ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 客户票号
        /// </summary>
        public string TicketNumber { get; set; } = "";
    }

    /// <summary>
    /// One trip of the order; only trips with NeedChange true are changed, the others are sent so
    /// the whole itinerary is known.
    /// </summary>
    public class DtoOrderFlightExchangeSearchReqTicketTrip
    {
        /// <summary>
        /// 行程ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 是否为需要改签的行程
        /// </summary>
        public bool NeedChange { get; set; }
    }
}
