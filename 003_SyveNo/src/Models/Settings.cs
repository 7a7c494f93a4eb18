/*
 * Holds the API, payment and privacy-policy URLs. Each defaults to "" rather than null.
 */
namespace SyveNo.Models
{
    public class Settings
    {
        public string ApiUrl
        {
            get;
            set;
        } = "";
        public string PayUrl
        {
            get;
            set;
        } = "";
        public string PolicyPrivacyUrl
        {
            get;
            set;
        } = "";
    }
}
