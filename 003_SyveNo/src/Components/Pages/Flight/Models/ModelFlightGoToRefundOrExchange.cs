using Shares;
using Shares.Enums;
using System.Collections.Generic;
using static Shares.Dtos.DM.DtoFlightExchangeRouteRequest;

namespace SyveNo.Components.Pages.Flight.Models
{
    /// <summary>
    /// Selection state for choosing trips and tickets to refund or exchange within one order.
    /// </summary>
    public class ModelFlightGoToRefundOrExchange
    {
        public Guid OrderId { get; set; }
        public Guid ClientId { get; set; }

        /// <summary>
        /// Null when the order is not tied to an approval.
        /// </summary>
        public Guid? ApprovalId { get; set; }

        public EnumTravelMode TravelMode { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public string OrderNo { get; set; } = "";
          
        /// <summary>
        /// Each trip carries the tickets that can be picked for it; a ticket links back to its trip
        /// through Key.
        /// </summary>
        public List<GoToRefundOrExchangeTrip> Trips { get; set; } = new();

        /// <summary>
        /// 代订的行程
        /// </summary>
        public class GoToRefundOrExchangeTrip
        {
            /// <summary>
            /// 行程的唯一键
            /// </summary>
            public Guid Key { get; set; }
            /// <summary>
            /// 行程的出发时间
            /// </summary>
            public DateTime DepartureTime { get; set; }
            /// <summary>
            /// Defaults to an empty string, so code reading it must handle a trip without a segment
            /// key.
            /// </summary>
            public string SegmentKey { get; set; } = "";

            /// <summary>
            /// 出发城市名称
            /// </summary>
            public string DepartureCityName { get; set; } = "";
            /// <summary>
            /// 出发城市代码
            /// </summary>
            public string DepartureCityCode { get; set; } = "";

            /// <summary>
            /// 到达城市名称
            /// </summary>
            public string ArrivalCityName { get; set; } = "";
            /// <summary>
            /// 到达城市代码
            /// </summary>
            public string ArrivalCityCode { get; set; } = "";
            /// <summary>
            /// 航班号
            /// </summary>
            public string FlightNO { get; set; } = "";
 
            /// <summary>
            /// 行程所有航程的数据
            /// </summary>
            public List<DtoFlightSegment> Segments { get; set; } = new List<DtoFlightSegment>();
              

            /// <summary>
            /// 选择要处理的机票
            /// </summary>
            public List<GoToReundOrExchangeTicket> Tickets { get; set; } = new();
        }


        /// <summary>
        /// One ticket that can be chosen for refund or exchange; Key must equal the owning trip's
        /// Key.
        /// </summary>
        public class GoToReundOrExchangeTicket
        {

            /// <summary>
            /// 机票Id
            /// </summary>
            public Guid TicketId { get; set; }/// <summary>
            /// 机票编号
            /// </summary>
            public string TicketNO { get; set; } = "";
            /// <summary>
            /// 乘机人姓名
            /// </summary>
            public string PassengerName { get; set; } = "";
            /// <summary>
            /// 机票行程关联的主键
            /// </summary>
            public Guid Key { get; set; }
            /// <summary>
            /// 机票预定人
            /// </summary>
            public Guid? UserId { get; set; }

            /// <summary>
            /// 机票预定人的部门Id
            /// </summary>
            public Guid? UserOrganizationId { get; set; }

            /// <summary>
            /// 机票关联的审批编号
            /// </summary>
            public string ApprovalNo { get; set; } = "";

            /// <summary>
            /// 机票关联的审批Id
            /// </summary>
            public Guid? ApprovalId { get; set; }
            /// <summary>
            /// 机票的运价代码
            /// </summary>
            public string FareBasisCode { get; set; } = "";
            /// <summary>
            /// T网机票的行程
            /// </summary>
            public List<GoToRefundOrExchangeTicketSubTrip> SubTrips { get; set; } = new();
        }
        /// <summary>
        /// A trip covered by a ticket, named by its flight number or segment number.
        /// </summary>
        public class GoToRefundOrExchangeTicketSubTrip
        {
            /// <summary>
            /// 行程Id
            /// </summary>
            public Guid TripId { get; set; }


            /// <summary>
            /// 航班号或者航段号
            /// </summary>
            public string Name { get; set; } = "";


        }
    }
}
