/*
 * Carries a phone number and email for editing. Data annotations require both, and the phone must
 * be exactly 11 characters and also pass the phone-format check.
 */
using System.ComponentModel.DataAnnotations;

namespace SyveNo.Models
{
    public class ContactEditModel
    {
        public bool sheet { get; set; }
        [Phone(ErrorMessage = "不是正确的手机号码格式")]
        [StringLength(11, MinimumLength = 11, ErrorMessage = "手机号码为11位数字")]
        [Required]
        public string phone { get; set; } = "";
        [EmailAddress(ErrorMessage = "不是正确的电子邮箱格式")]
        [Required]
        public string email { get; set; } = "";
    }
}
