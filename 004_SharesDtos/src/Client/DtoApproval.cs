/*
 * Carries travel-approval data between client and server. DtoApprovalsReq adds list filters on top
 * of DtoListReq: scope, traveller, trip dates, department, cost center, overdue flag, state and
 * creation-time range. Its defaults are Type "my", IsOverdue false and State 已通过. DtoApproval is
 * the row returned for each approval. It nests city, user and itinerary types, and DtoItinerary
 * reuses DtoApprovalCity for both of its ends.
 */
using System;
using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 差旅审批列表请求
    /// </summary>
    public class DtoApprovalsReq : DtoListReq
    {
        /// <summary>
        /// 个人or下级
        /// </summary>
        public string Type { get; set; } = "my";

        /// <summary>
        /// 出行人
        /// </summary>
        public Guid? TripUserId { get; set; } = null;

        /// <summary>
        /// 出行开始时间
        /// </summary>
        public DateOnly? StartTime { get; set; }

        /// <summary>
        /// 出行结束时间
        /// </summary>

        public DateOnly? EndTime { get; set; }

        /// <summary>
        /// 所属部门
        /// </summary>
        public Guid? organizationId { get; set; }
        /// <summary>
        /// 成本中心Id
        /// </summary>
        public Guid? CostCenterId { get; set; }


        /// <summary>
        /// 是否已超期
        /// </summary>
        public bool? IsOverdue { get; set; } = false;

        /// <summary>
        /// 审批状态
        /// </summary>
        public EnumApprovalState State { get; set; } = EnumApprovalState.已通过;

        /// <summary>
        /// Start of the creation-time range, paired with EndCreateTime. Unlike the DateOnly trip
        /// dates above, these carry a time of day and an offset.
        /// </summary>
        public DateTimeOffset? StartCreateTime { get; set; }

        /// <summary>
        /// 申请结束时间
        /// </summary>
        public DateTimeOffset? EndCreateTime { get; set; }

        /// <summary>
        /// Defaults to "" rather than null, so reading it never yields null unless a caller sets
        /// null.
        /// </summary>
        public string Number { get; set; } = "";

        /// <summary>
        /// Same empty-string default as Number.
        /// </summary>
        public string Title { get; set; } = "";        
    }

     

    /// <summary>
    ///审批Dto
    /// </summary>
    public class DtoApproval
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless set, unlike Number and State further down.
        /// </summary>
        public string Title { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// Nullable id kept beside the Category display string.
        /// </summary>
        public Guid? CategoryId { get; set; }

        public string Matter { get; set; }

        public DateOnly? StartTime { get; set; }

        public DateOnly? EndTime { get; set; }

        public string CancelReason { get; set; }

        public string Remarks { get; set; }

        public decimal Budget { get; set; }

        public Guid CreateUserId { get; set; }

        public Guid? CreateUserCompanyId { get; set; }

        public string CreateUserCompanyCode { get; set; }

        public string CreateUserCompanyName { get; set; }

        /// <summary>
        /// Both this and CreateUserName default to "", while the company and department strings
        /// stay null until assigned.
        /// </summary>
        public string CreateUserUserName { get; set; } = "";

        public Guid? CreateUserDepartmentId { get; set; }

        public string CreateUserDepartmentCode { get; set; }

        public string CreateUserDepartmentName { get; set; }

        public string CreateUserName { get; set; } = "";

        public DateTimeOffset CreateTime { get; set; }

        /// <summary>
        /// Not initialized, so it is null unless populated. This differs from UserList, which
        /// starts as an empty list.
        /// </summary>
        public List<DtoApprovalCity> CityList { get; set; }

        public List<DtoItinerary> ItineraryList { get; set; }

        public string Number { get; set; } = "";

        /// <summary>
        /// A string here, while the request filters on EnumApprovalState.
        /// </summary>
        public string State { get; set; } = "";

        /// <summary>
        /// Nullable, so an approval with no flow position leaves it null.
        /// </summary>
        public int? ApprovalFlowSort { get; set; }

        public List<DtoUser> UserList { get; set; } = new List<DtoUser>();

        /// <summary>
        /// 城市信息
        /// </summary>
        public class DtoApprovalCity
        {
            public string Type { get; set; } = "";

            /// <summary>
            /// The ids and the names other than CityName are nullable; CityName always starts as
            /// "".
            /// </summary>
            public string? CityId { get; set; }

            public string CityName { get; set; } = "";

            public string? AreaId { get; set; }

            public string? AreaName { get; set; }

            public string? CountryId { get; set; }

            public string? CountryName { get; set; }

            public string? ProvinceId { get; set; }

            public string? ProvinceName { get; set; }
        }

        /// <summary>
        ///用户信息
        /// </summary>
        public class DtoUser
        {
            public string Name { get; set; } = "";

            public Guid? UserId { get; set; }

            public string? UserName { get; set; }

            public Guid? Key { get; set; }

            public string Phone { get; set; }

            public Guid? UserOrganizationId { get; set; }

            /// <summary>
            /// Non-nullable, so it reads Guid.Empty when never set. UserOrganizationId and
            /// CostCenterId are nullable and read null.
            /// </summary>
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

            public string CostCenterCode { get; set; }

            public string CostCenterName { get; set; }
        }

        /// <summary>
        /// One leg of the trip. Both city ends start as new empty DtoApprovalCity instances, so
        /// they are not null unless a caller assigns null.
        /// </summary>
        public class DtoItinerary
        {
            public Guid Id { get; set; }

            /// <summary>
            /// A list, so one leg can carry several category strings.
            /// </summary>
            public List<string> Category { get; set; } = new List<string>();

            /// <summary>
            /// Uses DateTimeOffset, whereas DtoApproval.StartTime is a DateOnly.
            /// </summary>
            public DateTimeOffset StartTime { get; set; }

            public DateTimeOffset EndTime { get; set; }

            public DtoApprovalCity FromCity { get; set; } = new DtoApprovalCity();

            public DtoApprovalCity DestinationCity { get; set; } = new DtoApprovalCity();
        }
    }
}
