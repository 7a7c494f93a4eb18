using System;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 用户（出行人）证件
    /// </summary>
    public class DtoUserCredential
    {
        /// <summary>
        /// 证件ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 出行人关联键：同一出行人的各证件共用
        /// </summary>
        public Guid Key { get; set; }

        /// <summary>
        /// 证件上的姓名：身份证或含中文时为 姓+名，否则 姓/名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 姓
        /// </summary>
        public string Surname { get; set; } = "";

        /// <summary>
        /// 名
        /// </summary>
        public string GivenName { get; set; } = "";

        /// <summary>
        /// 证件类型
        /// </summary>
        public EnumIDType IdType { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        public string IdNo { get; set; } = "";

        /// <summary>
        /// 性别
        /// </summary>
        public EnumGenderType Gender { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        public DateOnly BirthDate { get; set; }

        /// <summary>
        /// 证件有效期；身份证可为空
        /// </summary>
        public DateOnly? ExpireDate { get; set; }

        /// <summary>
        /// 国籍（两字码）
        /// </summary>
        public string? HolderNationality { get; set; }

        /// <summary>
        /// 签发国（两字码）
        /// </summary>
        public string? IssueCountry { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 是否外部人员
        /// </summary>
        public bool IsOutUser { get; set; }

        /// <summary>
        /// 关联的内部用户；外部人员为维护该证件的员工（组织与管控，不含姓名、工号）
        /// </summary>
        public DtoInternalUser? InternalUser { get; set; }
    }

    /// <summary>
    /// 新增/修改用户证件（id 在地址中，空为新增）
    /// </summary>
    public class DtoSetUserCredential
    {
        /// <summary>
        /// 证件所属用户
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 出行人关联键；新出行人由前端生成
        /// </summary>
        public Guid? Key { get; set; }

        public string Surname { get; set; } = "";
        public string GivenName { get; set; } = "";
        public EnumIDType IdType { get; set; }
        public string IdNo { get; set; } = "";
        public EnumGenderType Gender { get; set; }
        public DateOnly BirthDate { get; set; }
        public DateOnly? ExpireDate { get; set; }
        public string HolderNationality { get; set; } = "";
        public string IssueCountry { get; set; } = "";
        public string Phone { get; set; } = "";
        public bool IsOutUser { get; set; }
    }
}
