/*
 * Cross-field checks for ModelUserCredential that single-property attributes cannot express. The
 * attribute reads the whole object from the validation context and ignores the passed value. It
 * checks its rules in order and returns only the first failure, tagged with the member names the
 * form should highlight. ID-card credentials must have a matching name and a number that passes
 * StringHelper.IdVerify. Other types need a 5–18 character number and an expiry date. Every type
 * needs a gender.
 */
using Common;
using SyveNo.Models;
using Shares.Enums;
using System.ComponentModel.DataAnnotations;

namespace SyveNo.Libraries;

public class CredentialValidationAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // Precondition: the attribute sits on ModelUserCredential. On any other type the as cast
        // gives null, and the first property read throws.
        var model = (validationContext.ObjectInstance as ModelUserCredential)!;

        if (model.IdType == EnumIDType.身份证 && model.Surname + model.GivenName != model.Name)
        {
            return new ValidationResult("证件姓名和员工姓名不匹配", ["Surname", "GivenName"]);
        }
        // The blank check comes before IdVerify and the length rule, so both of those always see a
        // non-blank string.
        if (string.IsNullOrWhiteSpace(model.IdNO))
        {
            return new ValidationResult("证件号码必填", ["IdNO"]);
        }
        if (model.IdType == EnumIDType.身份证 && !StringHelper.IdVerify(model.IdNO))
        {
            return new ValidationResult("不是正确的身份证号码", ["IdNO"]);
        }
        // For example, a passport number of 8 characters passes, while 4 or 19 characters fail.
        // ID-card numbers are left to IdVerify instead.
        if (model.IdType != EnumIDType.身份证 && (model.IdNO.Length < 5 || model.IdNO.Length > 18))
        {
            return new ValidationResult("证件为5-18位字符", ["IdNO"]);
        }
        // A missing ExpireDate (null) counts as MinValue, so an unpicked expiry date is refused.
        if (model.IdType != EnumIDType.身份证 && model.ExpireDate.GetValueOrDefault() == DateOnly.MinValue)
        {
            return new ValidationResult("证件有效期必选", ["ExpireDate"]);
        }
        // 未知 counts as not chosen, because [Required] on the non-nullable enum can never fail.
        if (model.Gender == EnumGenderType.未知)
        {
            return new ValidationResult("性别必选", ["Gender"]);
        }
        return ValidationResult.Success;
    }
}
