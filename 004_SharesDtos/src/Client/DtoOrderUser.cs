using System;
using System.Collections.Generic;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 可预订出行人
    /// </summary>
    public class DtoOrderUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Phone { get; set; } = "";

        /// <summary>
        /// 所属组织，IsMain 为主组织
        /// </summary>
        public List<Organization> OrganizationList { get; set; } = new List<Organization>();

        /// <summary>
        /// 预订管控
        /// </summary>
        public DtoUserControl? UserControl { get; set; }

        /// <summary>
        /// 出行人所属组织
        /// </summary>
        public class Organization
        {
            /// <summary>
            /// 用户组织ID
            /// </summary>
            public Guid Id { get; set; }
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
        }
    }
}
