using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 订单是否可支付请求
    /// </summary>
    public class DtoOrderCanPayRequest
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// 机票申请ID
        /// </summary>
        public Guid FlightTicketApplyId { get; set; }
    }

    /// <summary>
    /// 订单是可支付应答
    /// </summary>
    public class DtoOrderCanPayResponse
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// 关联键组
        /// </summary>
        public List<Guid> Keys { get; set; }

        /// <summary>
        /// 处理状态
        /// </summary>
        public EnumHandleType HandleType { get; set; }

        /// <summary>
        /// 支付状态
        /// </summary>
        public EnumPaidState PaidState { get; set; }

        /// <summary>
        /// 机票申请ID
        /// </summary>
        public Guid? FlightTicketApplyId { get; set; }

        /// <summary>
        /// 本次交易未支付金额
        /// </summary>
        public decimal UnPaidInAmount { get; set; }

        /// <summary>
        /// 本次交易支付金额
        /// </summary>
        public decimal PaidInAmount { get; set; }
    }
}
