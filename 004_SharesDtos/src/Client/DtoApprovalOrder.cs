using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 审批规则：是否需要审批及各级审批人
    /// </summary>
    public class GetApproverRuleRes
    {
        /// <summary>
        /// 是否需要审批
        /// </summary>
        public bool IsNeedApproval { get; set; }

        /// <summary>
        /// 各级审批人，按 Sort 排列
        /// </summary>
        public List<GetApproverRuleResApprover> ApproverList { get; set; } = new List<GetApproverRuleResApprover>();

        /// <summary>
        /// 一级审批
        /// </summary>
        public class GetApproverRuleResApprover
        {
            /// <summary>
            /// 第几级，从 1 开始
            /// </summary>
            public int Sort { get; set; }

            /// <summary>
            /// 本级是否会签（所有人都要审批）
            /// </summary>
            public bool IsNeedApproval { get; set; }

            /// <summary>
            /// 本级审批人
            /// </summary>
            public List<DtoApprovalUser> UserInfoList { get; set; } = new List<DtoApprovalUser>();
        }
    }

    /// <summary>
    /// 审批人
    /// </summary>
    public class DtoApprovalUser
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName { get; set; } = "";
    }

    /// <summary>
    /// 创建审批单（送审）
    /// </summary>
    public class DtoCreateApprovalOrder
    {
        /// <summary>
        /// 审批单类型
        /// </summary>
        public EnumApprovalOrderType Type { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// 关联业务键（订单ID）
        /// </summary>
        public Guid Key { get; set; }

        /// <summary>
        /// 送审人的用户组织ID（决定审批规则）
        /// </summary>
        public Guid UserOrganizationId { get; set; }

        /// <summary>
        /// 过期时间（申请的占座期限）；null 为不过期
        /// </summary>
        public DateTimeOffset? ExpiredTime { get; set; }

        /// <summary>
        /// 扩展：关联的申请
        /// </summary>
        public ApprovalOrderExtended Extended { get; set; } = new ApprovalOrderExtended();
    }

    /// <summary>
    /// 审批单扩展信息
    /// </summary>
    public class ApprovalOrderExtended
    {
        /// <summary>
        /// 送审的机票申请ID
        /// </summary>
        public List<Guid> ApplicationIdList { get; set; } = new List<Guid>();
    }

    /// <summary>
    /// 审批单详情
    /// </summary>
    public class DtoApprovalOrderDetailRes
    {
        public Guid Id { get; set; }
        public string Title { get; set; } = "";
        public EnumApprovalOrderType Type { get; set; }
        public EnumApprovalOrderState State { get; set; }

        /// <summary>
        /// 各级审批结果，按 Sort 排列
        /// </summary>
        public List<DtoApprovalOrderResult> ResultList { get; set; } = new List<DtoApprovalOrderResult>();
    }

    /// <summary>
    /// 一级审批结果
    /// </summary>
    public class DtoApprovalOrderResult
    {
        /// <summary>
        /// 第几级
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 本级结果：null 未决，true 通过，false 拒绝
        /// </summary>
        public bool? IsPass { get; set; }

        /// <summary>
        /// 本级各审批人的处理
        /// </summary>
        public List<DtoApprovalOrderResultUser> UserInfoList { get; set; } = new List<DtoApprovalOrderResultUser>();
    }

    /// <summary>
    /// 一位审批人的处理
    /// </summary>
    public class DtoApprovalOrderResultUser
    {
        public string UserName { get; set; } = "";

        /// <summary>
        /// 是否已处理
        /// </summary>
        public bool IsAction { get; set; }

        /// <summary>
        /// 处理结果：null 未处理
        /// </summary>
        public bool? IsPass { get; set; }

        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTimeOffset? ActionTime { get; set; }
    }

    /// <summary>
    /// 取消审批单
    /// </summary>
    public class DtoCancelApprovalOrder
    {
        public Guid Id { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        public string CancelReason { get; set; } = "";
    }
}
