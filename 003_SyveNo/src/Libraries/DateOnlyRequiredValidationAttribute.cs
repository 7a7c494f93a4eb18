using System.ComponentModel.DataAnnotations;

namespace SyveNo.Libraries;

/// <summary>
/// A DateOnly field is required: empty or the default date is refused.
/// </summary>
public class DateOnlyRequiredValidationAttribute : ValidationAttribute
{
    public override bool IsValid(object? value) => value is DateOnly date && date != default;
}
