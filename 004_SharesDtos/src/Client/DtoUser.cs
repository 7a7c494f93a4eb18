using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 用户
    /// </summary>
    public class DtoUser
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 登录名
        /// </summary>
        public string UserName { get; set; } = "";

        /// <summary>
        /// 手机
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; } = "";

        /// <summary>
        /// 性别
        /// </summary>
        public EnumGenderType Gender { get; set; }

        /// <summary>
        /// 是否在职；false 的用户会被登出
        /// </summary>
        public bool IsJob { get; set; } = true;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTimeOffset CreateTime { get; set; }

        /// <summary>
        /// 所属组织（任职），IsMain 为主组织
        /// </summary>
        public List<DtoUserOrganization> OrganizationList { get; set; } = new List<DtoUserOrganization>();

        /// <summary>
        /// 预订管控
        /// </summary>
        public DtoUserControl UserControl { get; set; } = new DtoUserControl();
    }

    /// <summary>
    /// 用户所属组织：单位、部门、结算主体、成本中心
    /// </summary>
    public class DtoUserOrganization
    {
        /// <summary>
        /// 用户组织ID（差标、审批规则按它查询）
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 是否主组织
        /// </summary>
        public bool IsMain { get; set; }

        public Guid CompanyId { get; set; }
        public string CompanyCode { get; set; } = "";
        public string CompanyName { get; set; } = "";

        public Guid DepartmentId { get; set; }
        public string DepartmentCode { get; set; } = "";
        public string DepartmentName { get; set; } = "";

        public Guid SettlementEntityId { get; set; }
        public string SettlementEntityCode { get; set; } = "";
        public string SettlementEntityName { get; set; } = "";

        public Guid? CostCenterId { get; set; }
        public string? CostCenterCode { get; set; }
        public string? CostCenterName { get; set; }

        /// <summary>
        /// 是否公司支付；false 时只能个人支付
        /// </summary>
        public bool isCorporatePayment { get; set; } = true;
    }

    /// <summary>
    /// 用户的预订管控
    /// </summary>
    public class DtoUserControl
    {
        /// <summary>
        /// 预订人预订时必须关联出差申请
        /// </summary>
        public bool BookerRequiredBusinessTrip { get; set; }

        /// <summary>
        /// 出行人出行时必须关联出差申请
        /// </summary>
        public bool TravelerRequiredBusinessTrip { get; set; }

        /// <summary>
        /// 可为外部人员预订
        /// </summary>
        public bool BookingScopeOutUser { get; set; }
    }

    /// <summary>
    /// 证件关联的内部用户
    /// </summary>
    public class DtoInternalUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string UserName { get; set; } = "";
        public List<DtoOrderUser.Organization> OrganizationList { get; set; } = new List<DtoOrderUser.Organization>();
        public DtoUserControl? UserControl { get; set; }
    }
}
