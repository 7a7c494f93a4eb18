/*
 * Client-side user model that extends DtoUser with a timestamp, display and login names, a client
 * record and the current organization. Client and CurrentOrganization start as new instances, so
 * they are not null by default.
 */
using Shares.Dtos.Client;

namespace SyveNo.Models
{
    public class ModelUserInfo : DtoUser
    {
        public DateTimeOffset Timestamp
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        } = "";
        public string UserName
        {
            get;
            set;
        } = "";
        public ModelClient Client { get; set; } = new();
        public DtoUserOrganization CurrentOrganization { get; set; } = new();
    }
    /// <summary>
    /// A minimal client record. Code and Name default to "".
    /// </summary>
    public class ModelClient
    {
        public Guid Id { get; set; }
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
    }
}
