using System;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 机票申请创建结果
    /// </summary>
    public class DtoTicketApplyResponse
    {
        /// <summary>
        /// 申请ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public Guid OrderId { get; set; }
    }
}
