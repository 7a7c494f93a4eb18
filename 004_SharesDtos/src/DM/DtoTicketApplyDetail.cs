using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 机票申请单详情
    /// </summary>
    public class DtoTicketApplyDetail
    {
        /// <summary>
        /// 申请ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 申请单号
        /// </summary>
        public string ApplyNo { get; set; } = "";

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderNo { get; set; } = "";

        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// 申请金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 已支付金额
        /// </summary>
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 是否可支付
        /// </summary>
        public bool? Payable { get; set; }

        /// <summary>
        /// 处理类型
        /// </summary>
        public EnumHandleType HandleType { get; set; }

        /// <summary>
        /// 未支付金额
        /// </summary>
        public decimal UnpaidAmount { get; set; }

        /// <summary>
        /// 是否自愿
        /// </summary>
        public bool? IsVoluntary { get; set; }

        /// <summary>
        /// 关联键
        /// </summary>
        public List<Guid> Keys { get; set; } = new List<Guid>();

        /// <summary>
        /// 申请类型
        /// </summary>
        public EnumTicketApplyType Type { get; set; }

        /// <summary>
        /// 申请类型名称
        /// </summary>
        public string TypeName { get; set; } = "";

        /// <summary>
        /// 申请状态
        /// </summary>
        public EnumTicketApplyState State { get; set; }

        /// <summary>
        /// 申请状态名称
        /// </summary>
        public string StateName { get; set; } = "";

        /// <summary>
        /// 支付状态
        /// </summary>
        public EnumPaidState PaidState { get; set; }

        /// <summary>
        /// 支付状态名称
        /// </summary>
        public string PaidStateName { get; set; } = "";

        /// <summary>
        /// 操作者ID
        /// 操作者或者代操作者的用户ID
        /// </summary>
        public Guid? OwnerId { get; set; }

        /// <summary>
        /// 操作者姓名
        /// </summary>
        public string? OwnerName { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTimeOffset ApplyTime { get; set; }

        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTimeOffset? ProcessedTime { get; set; }

        /// <summary>
        /// 审批类型
        /// </summary>
        public EnumApproveType? ApproveType { get; set; }

        /// <summary>
        /// 审批信息
        /// </summary>
        public string? Message { get; set; }


        /// <summary>
        /// 原因
        /// </summary> 
        public string? Reason { get; set; }

        /// <summary>
        /// Files attached to the application. It has no initializer, so it is null when no
        /// attachments are sent; check before iterating.
        /// </summary>
        public IList<DtoFile> Attachments { get; set; }

        /// <summary>
        /// 乘机人
        /// </summary>
        public List<DtoClientOrderDetail.DtoClientOrderPassenger> Passengers { get; set; } = new List<DtoClientOrderDetail.DtoClientOrderPassenger>();

        /// <summary>
        /// 机票
        /// </summary>
        public List<DtoClientOrderDetail.DtoClientOrderFlightTicket> FlightTickets { get; set; } = new List<DtoClientOrderDetail.DtoClientOrderFlightTicket>();

        /// <summary>
        /// 航班行程
        /// </summary>
        public List<DtoClientOrderDetail.DtoClientOrderFlightTrip> FlightTrips { get; set; } = new List<DtoClientOrderDetail.DtoClientOrderFlightTrip>();

        /// <summary>
        /// 费用
        /// </summary>
        public List<DtoClientOrderDetail.DtoClientOrderFee> Fees { get; set; } = new List<DtoClientOrderDetail.DtoClientOrderFee>();
    }
}
