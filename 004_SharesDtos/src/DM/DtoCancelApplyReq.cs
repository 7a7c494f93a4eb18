using System;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 取消机票申请
    /// </summary>
    public class DtoCancelApplyReq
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
