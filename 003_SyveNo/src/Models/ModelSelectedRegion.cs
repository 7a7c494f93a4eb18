/*
 * Plain view models for a picked city or airport and for one entry in a generic option list. Every
 * string except CityIdInApproval defaults to "" rather than null. Name is the only computed
 * member.
 */
using Shares.Dtos;

namespace SyveNo.Models
{
    public class ModelSelectedRegion
    {
        public string? CityIdInApproval
        {
            get;
            set;
        }
        public string CityName { get; set; } = "";
        public string CityCode
        {
            get;
            set;
        } = "";
        public string AirportName
        {
            get;
            set;
        } = "";
        public string AirportCode
        {
            get;
            set;
        } = "";
        public string Name
        {
            get
            {
                // With CityName "Beijing" and AirportName "Capital", Name is "BeijingCapital".
                // With AirportName "", it is just "Beijing".
                if (AirportName != "")
                {
                    return CityName + AirportName;
                }
                else
                {
                    return CityName;
                }
            }
        }
    }
    public class ModelSelectOption<T>
    {
        /// <summary>
        /// Because Value is required, every object initializer must set it. Icon, Title and
        /// SubTitle may be left as "".
        /// </summary>
        public required T Value
        {
            get;
            set;
        }
        public string Icon
        {
            get;
            set;
        } = "";
        public string Title
        {
            get;
            set;
        } = "";
        public string SubTitle
        {
            get;
            set;
        } = "";
    }
}
