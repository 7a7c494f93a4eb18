/*
 * Models for a flight search form and its results. FlightSearchRqModel holds the request:
 * approval, travel mode, passengers, departure and arrival places, dates and trip type. Each
 * ModelFlightPassenger carries identity, credential, organization and travel-standard data,
 * derives its passenger type and display name, and sets IsValid when Valid is called.
 * FlightSearchRsModel keeps the routes one search returned, and SelectedRouteAndFare keeps the
 * route and fare picked from them together with their low amounts.
 */
using BlazorComponent;
using Common;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Dtos.DM.Extend;
using Shares.Enums;

namespace SyveNo.Models
{
    public class FlightSearchRqModel
    {
        public DtoApproval? Approval { get; set; }
        public EnumTravelMode TravelMode { get; set; } = EnumTravelMode.因公;
        public List<ModelFlightPassenger> Passengers { get; set; } = [];
        public ModelSelectedRegion? Departure { get; set; }
        public ModelSelectedRegion? Arrival { get; set; }
        /// <summary>
        /// The date defaults are read from the local clock once, at construction: departure is
        /// tomorrow and arrival the day after.
        /// </summary>
        public DateOnly? DepartureDate { get; set; } = DateOnly.FromDateTime(DateTime.Now.AddDays(1));
        public DateOnly? ArrivalDate { get; set; } = DateOnly.FromDateTime(DateTime.Now.AddDays(2));
        /// <summary>
        /// minDate is today and maxDate is six months ahead. These bounds are fixed when the model
        /// is created and do not move if it is kept past midnight.
        /// </summary>
        public DateOnly minDate { get; set; } = DateOnly.FromDateTime(DateTime.Now);
        public DateOnly maxDate { get; set; } = DateOnly.FromDateTime(DateTime.Now.AddMonths(6));
        /// <summary>
        /// StringNumber is set from a string through its implicit conversion.
        /// </summary>
        public StringNumber TripType { get; set; } = "单程";
        public bool DepartureDateModal { get; set; }
        public bool ArrivalDateModal { get; set; }
    }

    public class ModelFlightPassenger
    {
        public int Rph { get; set; }
        public string Username { get; set; } = "";
        public string EmployeeName { get; set; } = "";
        /// <summary>
        /// Type comes from age: 3 or under is 婴儿, 4 to 11 is 儿童, otherwise 成人. With no birth
        /// date, an age of 18 is assumed, giving 成人.
        /// </summary>
        public EnumPassengerType PassengerType => PersonHelper.GetAgeByBirthdate(Identity?.BirthDate ?? DateOnly.FromDateTime(DateTime.Now.AddYears(-18))) switch
        {
            <= 3 => EnumPassengerType.婴儿,
            > 3 and < 12 => EnumPassengerType.儿童,
            _ => EnumPassengerType.成人
        };
        public bool IsOutUser { get; set; }
        public Guid? UserId { get; set; }
        /// <summary>
        /// If either name part is non-blank, Chinese text is joined as is and other text gets a
        /// slash. For example, 张 and 三 give "张三", Zhang and San give "Zhang/San", and Li with no
        /// given name gives "Li/". With both parts blank, EmployeeName is used.
        /// </summary>
        public string DisplayName => !string.IsNullOrWhiteSpace(Identity?.Surname) || !string.IsNullOrWhiteSpace(Identity?.GivenName) ?
            StringHelper.IsContainsCN(Identity?.Surname + Identity?.GivenName) ?
            Identity?.Surname + Identity?.GivenName
            : Identity?.Surname + "/" + Identity?.GivenName
            : EmployeeName;
        public Guid? CredentialId { get; set; }
        public PassengerIdentity? Identity { get; set; }
        public EnumIDType IdType { get; set; } = EnumIDType.身份证;
        public string IdNO { get; set; } = "";
        public EnumGenderType? Gender { get; set; }
        public string? CostCenter { get; set; } = "";
        public string Mobile { get; set; } = "";
        public bool OrganizationSheet { get; set; }
        public DtoOrderUser.Organization? SelectedOrganization { get; set; }
        public List<DtoOrderUser.Organization> OrganizationList { get; set; } = [];
        public DtoUserControl? UserControl { get; set; }
        public List<DtoDomesticFlightStandardConfigInfo> FlightStandards { get; set; } = [];
        public List<DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem> OverStandards { get; set; } = [];
        /// <summary>
        /// Defaults to false and is changed only by Valid, so it stays false until Valid runs and
        /// every check passes.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Sets IsValid to false at the first missing field. A null Gender passes; only 未知
        /// fails.
        /// </summary>
        public void Valid()
        {
            if (string.IsNullOrWhiteSpace(Identity?.Surname))
            {
                IsValid = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(Identity?.GivenName))
            {
                IsValid = false;
                return;
            }
            // IdNO is read from the passenger itself, not from Identity.
            if (string.IsNullOrWhiteSpace(IdNO))
            {
                IsValid = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(Identity?.Nationality))
            {
                IsValid = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(Identity?.IssuingCountry))
            {
                IsValid = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(this.Mobile))
            {
                IsValid = false;
                return;
            }
            if (this.Identity?.BirthDate == null)
            {
                IsValid = false;
                return;
            }

            // Identity cannot be null here, because the BirthDate check above returns when
            // Identity is null. Any ID type other than 身份证 also needs an ExpireDate.
            if (this.IdType != EnumIDType.身份证 && this.Identity.ExpireDate == null)
            {
                IsValid = false;
                return;
            }
            if (this.Gender == EnumGenderType.未知)
            {
                IsValid = false;
                return;
            }
            // Reached only after every check above has passed.
            this.IsValid = true;
        }
    }

    /// <summary>
    /// Holds one search's routes for a departure, arrival and date, along with the route and fare
    /// chosen from them.
    /// </summary>
    public class FlightSearchRsModel
    {
        public int Index { get; set; }
        public DateTime TimeStamp { get; set; }
        public DtoApproval? Approval { get; set; }
        public ModelSelectedRegion? Departure { get; set; }
        public ModelSelectedRegion? Arrive { get; set; }
        public DateOnly DepartureDate { get; set; }
        public List<ModelOneFlightRoute>? Rets { get; set; }
        public SelectedRouteAndFare? SelectedRouteAndFare { get; set; }
    }

    /// <summary>
    /// Keeps the chosen route and fare, the approval's city ids, and three low-price amounts that
    /// are set by the caller.
    /// </summary>
    public class SelectedRouteAndFare
    {
        public string? DepartureCityIdInApproval { get; set; }
        public string? ArrivalCityIdInApproval { get; set; }
        public DtoFlightRouteRet? SelectedRoute { get; set; }
        public decimal DayLowAmount { get; set; }
        public decimal HoursLowAmount { get; set; }
        public DtoFlightRouteRet.DtoFlightRouteFare? SelectedFare { get; set; }
        public decimal FlightLowAmount { get; set; }
    }
}
