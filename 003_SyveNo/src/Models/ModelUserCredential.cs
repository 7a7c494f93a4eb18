/*
 * Form model for a user's identity credential. Field-level attributes check single values. The
 * class-level CredentialValidation attribute adds the rules that depend on IdType and on several
 * fields together. Name is derived from the two name parts and excluded from JSON.
 */
using SyveNo.Libraries;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Common;
using Shares.Dtos.Client;
using Shares.Enums;

namespace SyveNo.Models;

[CredentialValidation]
public class ModelUserCredential
{
    public Guid? Id { get; set; }
    public Guid? UserId { get; set; }
    public bool IsOutUser { get; set; }
    public DtoInternalUser? InternalUser { get; set; }
    public Guid Key { get; set; }

    /// <summary>
    /// Name is computed, so JsonIgnore keeps it out of serialized payloads, and it is never read
    /// back.
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        // For ID cards and for Chinese names, the parts are joined directly, as in "张" + "三" →
        // "张三". Otherwise a slash separates them, as in "Smith" + "John" → "Smith/John".
        get
        {
            if (IdType == EnumIDType.身份证)
            {
                return Surname + GivenName;
            }
            else if (StringHelper.IsContainsCN(Surname) || StringHelper.IsContainsCN(GivenName))
            {
                return Surname + GivenName;
            }
            else
            {
                return Surname + "/" + GivenName;
            }
        }
    }
    public string Username { get; set; } = "";
    /// <summary>
    /// The number must be exactly 11 characters, and it must also pass the Phone format check.
    /// </summary>
    [Required(ErrorMessage = "手机号码必填")]
    [Phone(ErrorMessage = "手机格式不准确")]
    [StringLength(11, MinimumLength = 11, ErrorMessage = "手机号为11位数字")]
    public string? Phone { get; set; }
    [Required(ErrorMessage = "证件姓必填")]
    [StringLength(50, MinimumLength = 1, ErrorMessage = "证件姓名为1-50长度的字符串")]
    public string Surname { get; set; } = "";
    [Required(ErrorMessage = "证件名必填")]
    [StringLength(50, MinimumLength = 1, ErrorMessage = "证件名为1-50长度的字符串")]
    public string GivenName { get; set; } = "";
    [Required(ErrorMessage = "证件类型必选")]
    public EnumIDType IdType { get; set; } = EnumIDType.身份证;
    /// <summary>
    /// The 5–18 length applies to every IdType, ID cards included, before any type-specific check.
    /// </summary>
    [Required(ErrorMessage = "证件号码必填")]
    [StringLength(18, MinimumLength = 5, ErrorMessage = "证件号码为5-18位字符")]
    public string IdNO { get; set; } = "";
    /// <summary>
    /// The enum is non-nullable, so Required always passes. A gender of 未知 is rejected by the
    /// class-level attribute.
    /// </summary>
    [Required(ErrorMessage = "性别必选")]
    public EnumGenderType Gender { get; set; }
    /// <summary>
    /// Required rejects only a null date. A second date attribute carries the same message.
    /// </summary>
    [Required(ErrorMessage = "生日必选")]
    [DateOnlyRequiredValidation(ErrorMessage = "生日必选")]
    public DateOnly? BirthDate { get; set; }
    /// <summary>
    /// Both country fields default to "CN", so their Required checks fail only if the value is
    /// cleared.
    /// </summary>
    [Required(ErrorMessage = "国家/地区必选")]
    public string HolderNationality { get; set; } = "CN";
    [Required(ErrorMessage = "签发国/地区必选")]
    public string IssueCountry { get; set; } = "CN";
    /// <summary>
    /// No attribute here. Whether an expiry date is needed is decided in
    /// CredentialValidationAttribute, where null or DateOnly.MinValue counts as missing.
    /// </summary>
    public DateOnly? ExpireDate { get; set; }
}
