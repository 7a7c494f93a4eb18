/*
 * Holds a client code, a user name and a time that defaults to local construction time.
 */
namespace SyveNo.Models
{
    public class DestoryAccount
    {
        public string ClientCode { get; set; } = "";
        public string UserName { get; set; } = "";
        public DateTime DestoryTime { get; set; } = DateTime.Now;
    }
}
