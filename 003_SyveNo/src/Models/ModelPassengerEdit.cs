/*
 * Holds one passenger's editable identity, document and contact data for a form, checked by the
 * data annotations on each property plus the class-level PassengerEditValidation attribute.
 * PassengerType is not stored but derived from BirthDate on every read.
 */
using Shares.Enums;
using System.ComponentModel.DataAnnotations;
using SyveNo.Libraries;
using Common;

namespace SyveNo.Models;

[PassengerEditValidation]
public class ModelPassengerEdit
{
    public int Rph { get; set; }
    public Guid? UserId { get; set; }
    public Guid? Key { get; set; }
    public Guid? CredentialId { get; set; }
    public bool IsOutUser { get; set; } = false;
    /// <summary>
    /// Age comes from DateTimeHelper.GetAge: 12 or more is 成人, 2 to 11 is 儿童, and anything lower is
    /// 婴儿. For example, ages 1, 2 and 12 give 婴儿, 儿童 and 成人.
    /// </summary>
    public EnumPassengerType PassengerType
    {
        get
        {
            // A missing birth date counts as adult, so the type is defined even before the
            // required BirthDate has been validated.
            if (!BirthDate.HasValue) return EnumPassengerType.成人;
            var age = DateTimeHelper.GetAge(BirthDate.Value);
            if (age >= 12) return EnumPassengerType.成人;
            if (age >= 2 && age < 12) return EnumPassengerType.儿童;
            return EnumPassengerType.婴儿;
        }
    }
    /// <summary>
    /// 成员姓名
    /// </summary>
    public string EmployeeName { get; set; } = "";
    /// <summary>
    /// 姓
    /// </summary>
    [Required(ErrorMessage = "证件姓必填")]
    [StringLength(34, MinimumLength = 1, ErrorMessage = "证件姓名为1-34长度的字符串")]
    public string Surname { get; set; } = "";
    /// <summary>
    /// 名
    /// </summary>
    [Required(ErrorMessage = "证件名必填")]
    [StringLength(34, MinimumLength = 1, ErrorMessage = "证件名为1-34长度的字符串")]
    public string GivenName { get; set; } = "";
    /// <summary>
    /// ExpireDate carries no validation attribute, so it may stay null.
    /// </summary>
    public DateOnly? ExpireDate { get; set; }
    /// <summary>
    /// 性别
    /// </summary>
    [Required(ErrorMessage = "性别必选")]
    public EnumGenderType Gender { get; set; }
    /// <summary>
    /// 生日
    /// </summary>
    [DateOnlyRequiredValidation(ErrorMessage = "生日必选")]
    [Required(ErrorMessage = "生日必选")]
    public DateOnly? BirthDate { get; set; }
    /// <summary>
    /// 手机
    /// </summary>
    [Required(ErrorMessage = "手机号码必填")]
    [Phone(ErrorMessage = "手机格式不准确")]
    [StringLength(11, ErrorMessage = "手机号为11位数字", MinimumLength = 11)]
    public string Phone { get; set; } = "";
    /// <summary>
    /// 工号
    /// </summary>
    public string Username { get; set; } = "";
    /// <summary>
    /// 证件类型
    /// </summary>
    public EnumIDType IdType { get; set; } = EnumIDType.身份证;
    /// <summary>
    /// 证件号
    /// </summary>
    [Required(ErrorMessage = "证件号码必填")]
    [StringLength(18, ErrorMessage = "证件号码为5-18位字符", MinimumLength = 5)]
    public string IdNO { get; set; } = "";
    /// <summary>
    /// 国籍 - 使用EnumNationality编码
    /// </summary>
    [Required(ErrorMessage = "国家/地区必选")]
    public string HolderNationality { get; set; } = "CN";
    /// <summary>
    /// 签发国 - 使用EnumNationality编码
    /// </summary>
    [Required(ErrorMessage = "签发国/地区必选")]
    public string IssueCountry { get; set; } = "CN";
    /// <summary>
    /// 成本中心
    /// </summary>
    public string CostCenter { get; set; } = "";
    public bool IsSaveCLK { get; set; } = true;
}
