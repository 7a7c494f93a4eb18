using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 创建改签申请请求；发送前先取签名（businesssign）
    /// </summary>
    public class DtoCreateTicketExchangeApplyReq
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// 申请类型（改签）
        /// </summary>
        public EnumTicketApplyType Type { get; set; } = EnumTicketApplyType.改签;

        /// <summary>
        /// 要改签的机票ID
        /// </summary>
        public List<Guid> FlightTicketKeys { get; set; } = new List<Guid>();

        /// <summary>
        /// 改签原因
        /// </summary>
        public string Reason { get; set; } = "";

        /// <summary>
        /// 申请人、新行程和审批信息
        /// </summary>
        public DtoCreateTicketExchangeApplyReqApplyNumber ApplyNumber { get; set; } = new DtoCreateTicketExchangeApplyReqApplyNumber();

        /// <summary>
        /// 新航段
        /// </summary>
        public List<DtoBookOrderRequest.DtoPolicySegment> FlightSegments { get; set; } = new List<DtoBookOrderRequest.DtoPolicySegment>();

        /// <summary>
        /// 各机票的出行人差旅信息
        /// </summary>
        public List<DtoCreateTicketExchangeApplyReqTicketTravel> Travels { get; set; } = new List<DtoCreateTicketExchangeApplyReqTicketTravel>();
    }

    /// <summary>
    /// 改签申请的申请人、新行程和审批信息
    /// </summary>
    public class DtoCreateTicketExchangeApplyReqApplyNumber
    {
        /// <summary>
        /// 因公因私
        /// </summary>
        public EnumTravelMode TravelMode { get; set; } = EnumTravelMode.因公;

        /// <summary>
        /// 申请人工号
        /// </summary>
        public string UserCode { get; set; } = "";

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string UserName { get; set; } = "";

        /// <summary>
        /// 新行程 Key
        /// </summary>
        public string RouteKey { get; set; } = "";

        /// <summary>
        /// 新运价基础代码
        /// </summary>
        public string? FareBasisCode { get; set; }

        /// <summary>
        /// 是否自愿改签
        /// </summary>
        public bool IsVoluntary { get; set; } = true;

        /// <summary>
        /// 关联的出差申请
        /// </summary>
        public Guid? ApprovalId { get; set; }

        /// <summary>
        /// 是否需要审批；默认需要
        /// </summary>
        public bool NeedApprove { get; set; } = true;

        /// <summary>
        /// 差标依据
        /// </summary>
        public DtoCreateTicketExchangeApplyReqApplyNumberPolicy Policy { get; set; } = new DtoCreateTicketExchangeApplyReqApplyNumberPolicy();
    }

    /// <summary>
    /// 改签申请的差标依据
    /// </summary>
    public class DtoCreateTicketExchangeApplyReqApplyNumberPolicy
    {
        /// <summary>
        /// 申请人的用户组织ID
        /// </summary>
        public Guid UserOrganizationId { get; set; }
    }

    /// <summary>
    /// 一张机票的出行人差旅信息
    /// </summary>
    public class DtoCreateTicketExchangeApplyReqTicketTravel
    {
        /// <summary>
        /// 机票关联键
        /// </summary>
        public Guid TicketKey { get; set; }

        /// <summary>
        /// 出行人用户ID；外部人员为 null
        /// </summary>
        public Guid? UserId { get; set; }

        /// <summary>
        /// 乘机人姓名
        /// </summary>
        public string PassengerName { get; set; } = "";

        /// <summary>
        /// 差旅扩展信息
        /// </summary>
        public DtoTravelExtend Extended { get; set; } = new DtoTravelExtend();

        /// <summary>
        /// 差旅扩展信息
        /// </summary>
        public class DtoTravelExtend
        {
            /// <summary>
            /// 出行人的用户组织ID
            /// </summary>
            public Guid? UserOrganizationId { get; set; }

            /// <summary>
            /// 违反的差标（; 分隔）
            /// </summary>
            public string ViolationPolicy { get; set; } = "";

            /// <summary>
            /// 超标原因
            /// </summary>
            public string ViolationReason { get; set; } = "";
        }
    }
}
