using System;
using System.Collections.Generic;
using Shares.Enums;
using Shares.Models;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 机票申请
    /// </summary>
    public class DtoFlightTicketApply
    {
        /// <summary>
        /// 申请ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 申请单号
        /// </summary>
        public string ApplyNo { get; set; } = "";

        #region 金额
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 未支付金额
        /// </summary>
        public decimal UnPaidAmount { get; set; }
        #endregion

        #region 
        /// <summary>
        /// 申请类型
        /// </summary>
        public EnumTicketApplyType Type { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTimeOffset ApplyTime { get; set; }

        /// <summary>
        /// 产生时间
        /// </summary>
        public DateTimeOffset CreateTime { get; set; }

        /// <summary>
        /// 申请状态
        /// </summary>
        public EnumTicketApplyState State { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        public EnumPaidState PaidState { get; set; }

        /// <summary>
        /// 处理状态
        /// </summary>
        public EnumHandleType HandleType { get; set; }

        /// <summary>
        /// 清单
        /// </summary>
        public List<Guid> TicketIds { get; set; } = new List<Guid>();

        /// <summary>
        /// 申请扩展
        /// </summary>
        public ClientFlightTicketApplyExtend Extended { get; set; }
        #endregion

        /// <summary>
        /// Extra data for a change or refund application. IsVoluntary is nullable, so an unset
        /// value is distinct from false.
        /// </summary>
        public class ClientFlightTicketApplyExtend
        {

            /// <summary>
            /// 是否自愿
            /// </summary>
            public bool? IsVoluntary { get; set; }

            /// <summary>
            /// 原因
            /// 由于旅客原因退票退款的为自愿退票，反之则为非自愿退票
            /// </summary>
            public string Reason { get; set; } = "";

            /// <summary>
            /// 审批类型
            /// </summary>
            public EnumApproveType? ApproveType { get; set; }

            /// <summary>
            /// 操作人
            /// </summary>
            public string OwnerCode { get; set; } = "";

            /// <summary>
            /// 操作人
            /// </summary>
            public string OwnerName { get; set; } = "";

            /// <summary>
            /// 锁定时间
            /// 当申请处理中时，可选择锁定
            /// </summary>
            public DateTimeOffset? LockTime { get; set; }

            /// <summary>
            /// A nullable time limit on the application; null means none was set.
            /// </summary>
            public DateTimeOffset? HoldTime { get; set; }

            /// <summary>
            /// 消息
            /// </summary>
            public string? Message { get; set; }

            /// <summary>
            /// 是否离线改签申请单
            /// </summary>
            public bool Offline { get; set; }

            /// <summary>
            /// The application state held before the current one, so a state change can be undone
            /// or compared against the previous state.
            /// </summary>
            public EnumTicketApplyState PreState { get; set; }
        }
    }
}
