/*
 * Body for changing the current user's email, phone and gender; strings left unset are sent empty.
 */
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 修改本人联系方式和性别
    /// </summary>
    public class DtoUpdateMyUserRequest
    {
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
        public EnumGenderType Gender { get; set; }
    }
}
