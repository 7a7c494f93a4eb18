/*
 * Class-level checks for ModelPassengerEdit, run in order, returning only the first failure. The
 * rules are a looser form of the credential ones. The name must match the employee only when an
 * employee name is present. IdNO has no blank or length test here. Non-ID-card types still need an
 * expiry date, and every type needs a gender.
 */
using System.ComponentModel.DataAnnotations;
using SyveNo.Models;
using Shares.Enums;

namespace SyveNo.Libraries
{
    public class PassengerEditValidationAttribute : ValidationAttribute
    {

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            var model = (validationContext.ObjectInstance as ModelPassengerEdit)!;

            // For example, Surname "张" and GivenName "三" match EmployeeName "张三". An empty
            // EmployeeName skips the check entirely.
            if (model.IdType == EnumIDType.身份证 && !string.IsNullOrWhiteSpace(model.EmployeeName) && model.Surname + model.GivenName != model.EmployeeName)
            {
                return new ValidationResult("证件姓名和员工姓名不匹配", ["Surname"]);
            }
            // With no separate blank test before this, the ID-card verifier alone decides whether
            // the number is acceptable.
            if (model.IdType == EnumIDType.身份证 && !Common.StringHelper.IdVerify(model.IdNO))
            {
                return new ValidationResult("不是正确的身份证号码", ["IdNO"]);
            }
            // A missing ExpireDate (null) counts as MinValue, as in CredentialValidationAttribute.
            if (model.IdType != EnumIDType.身份证 && model.ExpireDate.GetValueOrDefault() == DateOnly.MinValue)
            {
                return new ValidationResult("证件有效期必选", ["ExpireDate"]);
            }
            if (model.Gender == EnumGenderType.未知)
            {
                return new ValidationResult("性别必选", ["Gender"]);
            }
            return ValidationResult.Success;
        }
    }
}
