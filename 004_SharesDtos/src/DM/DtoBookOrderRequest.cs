/*
 * Carries a flight booking request: flight segments and their fares, the client and approval
 * context, order settings, the contact, the passengers and per-passenger fare policy entries.
 * Segments, fares and policy entries are linked by string route keys, and passengers by integer
 * Rph numbers, not by object references. At the top level every collection and nested object
 * except FlightSegments starts non-null, so a partly filled body still yields non-null members
 * unless it sends null explicitly. Each passenger derives Name and PassengerType from its identity
 * data and raises OnChange when some of its document and contact fields are set.
 */
using Common;
using Shares.Dtos.DM.Extend;
using Shares.Enums;
using System.Text.Json.Serialization;

namespace Shares.Dtos.DM;

public class DtoBookOrderRequest
{
    /// <summary>
    /// Unlike the other lists here it has no initializer, so it is null until a caller or the JSON
    /// body sets it, and readers must allow for that.
    /// </summary>
    public List<DtoPolicySegment>? FlightSegments { get; set; }

    /// <summary>
    /// 商务客户中的某次出行相关信息
    /// </summary>
    public DtoBookClientNumber BookClientNumber { get; set; } = new DtoBookClientNumber();
    /// <summary>
    /// System.Text.Json keeps this initialized instance when the property is absent from the body,
    /// so an omitted BookInformation still carries the defaults declared in DtoBookInformation.
    /// </summary>
    public DtoBookInformation BookInformation { get; set; } = new DtoBookInformation();
    /// <summary>
    /// Fares are matched through string keys: a fare's RouteKey is the value a DtoPolicySegment
    /// holds in FareRouteKey and a FarePassengerPolicy holds in its own FareRouteKey.
    /// </summary>
    public List<DtoFare> Fares { get; set; } = [];
    public DtoContact Contact { get; set; } = new DtoContact();

    /// <summary>
    /// 乘机人
    /// </summary>
    public List<DtoPassenger> Passengers { get; set; } = [];

    /// <summary>
    /// 差标信息，前端无需传值
    /// </summary>
    public List<FarePassengerPolicy> FarePassengerPolicies { get; set; } = [];

    /// <summary>
    /// OrderFlightRoute.Lines
    /// </summary>
    public class DtoPolicySegment
    {
        /// <summary>
        /// OrderFlightTrip.Rph
        /// </summary>
        public int Rph { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.FlightNumber
        /// </summary>
        public string FlightNumber { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.CabinCode
        /// </summary>
        public string CabinCode { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.DepartureTime
        /// </summary>
        public DateTime DepartureTime { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.DepartureUtcTime
        /// </summary>
        public DateTimeOffset DepartureUtcTime { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.DepartureCityId
        /// </summary>
        public string DepartureCityId { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.ArrivalTime
        /// </summary>
        public DateTime ArrivalTime { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.ArrivalUtcTime
        /// </summary>
        public DateTimeOffset ArrivalUtcTime { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.ArrivalCityId
        /// </summary>
        public string ArrivalCityId { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.CodeShareNumber
        /// </summary>
        public string? CodeShareNumber { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.Tpm
        /// </summary>
        public uint Tpm { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.CombinedNumber
        /// </summary>
        public string CombinedNumber { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.Fare
        /// </summary>
        public FlightTripFareExtend? FareExtended { get; set; }

        /// <summary>
        /// OrderFlightRoute.Trips.Fare
        /// </summary>
        public FlightTripLowestFareExtend? LowestFareExtended { get; set; }

        /// <summary>
        /// DtoFare.RouteKey
        /// </summary>
        public string FareRouteKey { get; set; } = "";

        /// <summary>
        /// DtoFare.CabinLevel
        /// </summary>
        public EnumCabinLevel? CabinLevel { get; set; } = EnumCabinLevel.经济舱;

        /// <summary>
        /// OrderFlightRoute.Trips.DepartureAirportCId
        /// </summary>
        public string DepartureAirport { get; set; } = "";

        /// <summary>
        /// OrderFlightRoute.Trips.ArrivalAirportCId
        /// </summary>
        public string ArrivalAirport { get; set; } = "";
    }

    /// <summary>
    /// 乘机人
    /// </summary>
    public class DtoPassenger
    {
        /// <summary>
        /// System.Text.Json skips Id and CredentialId, so neither is read from nor written to the
        /// JSON body, and only code can fill them.
        /// </summary>
        [JsonIgnore]
        public Guid? Id { get; set; }

        [JsonIgnore]
        public Guid? CredentialId { get; set; }

        /// <summary>
        /// 乘机人顺序号，由前端顺序创建
        /// </summary>
        public int Rph { get; set; }

        /// <summary>
        /// 乘机人名字,英文名：姓/名 中文名：姓名
        /// </summary>
        public string Name
        {
            // Returns Nickname, or an empty string when Nickname is null, only when Identity is
            // null or both name parts are blank. Otherwise 身份证 documents and names with Chinese
            // characters get the parts joined with nothing between, and all other names get
            // Surname/GivenName; for example Zhang and San on a non-身份证 document give Zhang/San.
            // Being get-only, Name is written to JSON but not read from it.
            get
            {
                // Only both parts blank triggers the fallback: a blank Surname with GivenName San
                // continues below and, on a non-身份证 document without Chinese characters, gives
                // /San.
                if (string.IsNullOrWhiteSpace(Identity?.Surname))
                {
                    if (string.IsNullOrWhiteSpace(Identity?.GivenName))
                    {
                        return Nickname ?? "";
                    }
                }

                // This check comes before the Chinese-character test, so Latin parts LI and MING
                // on a 身份证 document give LIMING without a slash.
                if (IDType == EnumIDType.身份证)
                {
                    return Identity?.Surname + Identity?.GivenName;
                }
                // Interpolating each part turns a null into an empty string before
                // StringHelper.IsContainsCN sees it.
                if (StringHelper.IsContainsCN($"{Identity?.Surname}") || StringHelper.IsContainsCN($"{Identity?.GivenName}"))
                {
                    return Identity?.Surname + Identity?.GivenName;
                }
                return Identity?.Surname + "/" + Identity?.GivenName;
            }

        }

        /// <summary>
        /// 乘机人类型
        /// <br>成人(>=12岁)/儿童(>=2)/婴儿(大于28天小于2周岁)
        /// <br>若没设置生日，则前端要求用户输入年龄
        /// </summary>
        public EnumPassengerType PassengerType
        {
            get
            {
                // A missing Identity or BirthDate yields 成人, so a passenger sent without a birth
                // date is not classed as a child or infant here.
                if (Identity?.BirthDate == null) return EnumPassengerType.成人;
                // Identity cannot be null at this point because the null-conditional check above
                // already returned for that case.
                var age = DateTimeHelper.GetAge(Identity.BirthDate);
                if (age >= 12) return EnumPassengerType.成人;
                // Example: age 11 gives 儿童, while age 12 was already caught as 成人; any age below 2
                // falls through to 婴儿.
                if (age >= 2 && age < 12) return EnumPassengerType.儿童;
                return EnumPassengerType.婴儿;
            }
        }

        /// <summary>
        /// Starts at 身份证, so until IDType is set Name joins the name parts without a slash.
        /// </summary>
        EnumIDType idType = EnumIDType.身份证;
        public EnumIDType IDType
        {
            get
            {
                return idType;

            }
            set
            {
                idType = value;
                // Fires on every assignment, even when the value is unchanged; changing IDType
                // also changes what Name returns, and this event is the signal of that.
                NotifyStateChanged();
            }
        }

        string idNumber = "";
        public string IDNumber
        {
            get
            {
                return idNumber;
            }
            set
            {
                idNumber = value;
                NotifyStateChanged();
            }
        }
        /// <summary>
        /// Backing field for Gender; it starts at the enum's default value.
        /// </summary>
        EnumGenderType gender;
        public EnumGenderType Gender
        {
            get
            {
                return gender;
            }
            set
            {
                gender = value;
                NotifyStateChanged();
            }
        }

        string mobile = "";
        public string Mobile
        {
            get { return mobile; }
            set
            {
                mobile = value;
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Email has no initializer, so it stays null unless set, whereas Nickname starts as an
        /// empty string.
        /// </summary>
        public string Email { get; set; }

        public string Nickname { get; set; } = "";


        /// <summary>
        /// 乘机人证件相关信息
        /// </summary>
        public PassengerIdentity Identity { get; set; }
        /// <summary>
        /// 乘机人出政相关信息
        /// </summary>
        public DtoTravel Travel { get; set; }


        /// <summary>
        /// Only the IDType, IDNumber, Gender and Mobile setters raise this event; setting Identity,
        /// Travel, Rph, Email or Nickname does not, and handlers get no hint of which property
        /// changed.
        /// </summary>
        public event Action OnChange;
        /// <summary>
        /// The null-conditional invoke means a setter does nothing extra when no handler is
        /// attached.
        /// </summary>
        void NotifyStateChanged() => OnChange?.Invoke();

        public class DtoTravel
        {
            public Guid? UserId { get; set; }
            public Guid? CostCenterId { get; set; }
            public Guid? CompanyId { get; set; }
            public Guid? DepartmentId { get; set; }
            public Guid? SettlementId { get; set; }

            /// <summary>
            /// Neither Travel on the passenger nor this Extended object has an initializer, so both
            /// stay null unless sent or set.
            /// </summary>
            public DtoTravelExtend Extended { get; set; }
            public class DtoTravelExtend
            {
                public Guid? UserOrganizationId { get; set; }
                public string StaffNumber { get; set; }
                public string CostCenterCode { get; set; }
                public string CostCenterName { get; set; }
                public string CompanyCode { get; set; }
                public string CompanyName { get; set; }
                public string DepartmentCode { get; set; }
                public string DepartmentName { get; set; }
                public string SettlementCode { get; set; }
                public string SettlementName { get; set; }
                public string ExpenseCategory { get; set; }
                public string ViolationPolicy { get; set; }
                public string ViolationReason { get; set; }

            }
        }
    }

    public class DtoFare
    {
        /// <summary>
        /// Agency starts as an empty DtoAgency, so when omitted its OfficeCode reads as an empty
        /// string and AuthOffices as an empty list.
        /// </summary>
        public DtoAgency Agency { get; set; } = new DtoAgency();

        /// <summary>
        /// OrderFare.RouteKey
        /// </summary>
        public string RouteKey { get; set; } = "";

        /// <summary>
        /// OrderFare.Basis
        /// </summary>
        public string FareBasisCode { get; set; } = "";

        /// <summary>
        /// OrderFare.Rphs
        /// </summary>
        public List<int> PassengerRphs { get; set; } = [];


    }

    /// <summary>
    /// 联系人
    /// </summary>
    public class DtoContact
    {
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string Name { get; set; } = "";
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string Mobile { get; set; } = "";
        /// <summary>
        /// 联系人邮箱
        /// </summary>
        public string? Email { get; set; }
    }

    public class DtoAgency
    {
        public string OfficeCode { get; set; } = "";
        public List<string> AuthOffices { get; set; } = [];
    }

    /// <summary>
    /// 订单信息
    /// </summary>
    public class DtoBookInformation
    {
        /// <summary>
        /// 订单操作人
        /// </summary>
        public Guid OperatorId { get; set; }

        /// <summary>
        /// 是否允许自费
        /// </summary>
        public bool IsOnlyIndividualPay { get; set; } = true;

        /// <summary>
        /// Defaults describe an ordinary corporate-paid business flight booked on the website
        /// through the BSP supplier.
        /// </summary>
        public EnumOrderLevel Level { get; set; } = EnumOrderLevel.普通;

        public EnumOrderType OrderType { get; set; } = EnumOrderType.机票;
        public EnumTravelMode TravelMode { get; set; } = EnumTravelMode.因公;

        public EnumOrderPaymentType PaymentType { get; set; } = EnumOrderPaymentType.公司支付;
        public EnumOrderChannel Channel { get; set; } = EnumOrderChannel.网站;

        public EnumFlightSupplier Supplier { get; set; } = EnumFlightSupplier.BSP;


        /// <summary>
        /// System.Text.Json skips this property both ways, so every deserialized request starts at
        /// 预订中 and the value is not written to output.
        /// </summary>
        [JsonIgnore]
        public EnumOrderFlightTicketState FlightTicketState { get; set; } = EnumOrderFlightTicketState.预订中;
    }


    /// <summary>
    /// 商务客户中的某次出行相关信息
    /// </summary>
    public class DtoBookClientNumber
    {
        /// <summary>
        /// 传的CostceneId就行，(差标、审批、合同)
        /// <br>指向哪个客户
        /// </summary>
        public Guid? ClientId { get; set; }
        /// <summary>
        /// ClientApproval.Id
        /// </summary>
        public Guid? ApprovalId { get; set; }

        /// <summary>
        /// ApprovalNo, ProjectNo and ProjectName have no initializer and stay null unless sent,
        /// unlike OwnerCode and OwnerName, which start empty.
        /// </summary>
        public string ApprovalNo { get; set; }
        /// <summary>
        /// ApprovalTrip.Id
        /// </summary>
        public Guid? approvalTripId { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string ProjectNo { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// Defaults to true, so a request that leaves this out reads as needing approval.
        /// </summary>
        public bool NeedApprove { get; set; } = true;

        /// <summary>
        /// 订单归属人ID(旅客)
        /// </summary>
        public Guid OwnerId { get; set; }
        public string OwnerCode { get; set; } = "";
        public string OwnerName { get; set; } = "";

        /// <summary>
        /// 单位ID(公司ID)
        /// </summary>
        public Guid? OwnerCompanyId { get; set; }
        /// <summary>
        /// 公司编码
        /// </summary>
        public string? OwnerCompanyCode { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string? OwnerCompanyName { get; set; }
        public Guid? OwnerDepartmentId { get; set; }
        public string? OwnerDepartmentCode { get; set; }
        public string? OwnerDepartmentName { get; set; }
        public Guid? OwnerSettlementId { get; set; }
        public string? OwnerSettlementCode { get; set; }
        public string? OwnerSettlementName { get; set; }
        public string? ExternalNo { get; set; }
        public Guid? LinkOrderId { get; set; }
        /// <summary>
        /// Nullable and uninitialized; DtoPolicyInformation is declared after this class at
        /// namespace level, outside DtoBookOrderRequest.
        /// </summary>
        public DtoPolicyInformation? Policy { get; set; }
    }

    /// <summary>
    /// Each entry ties one passenger, by PassengerRph, to one fare route, by FareRouteKey, and
    /// carries violation policy and reason texts that default to empty strings.
    /// </summary>
    public class FarePassengerPolicy
    {
        /// <summary>
        /// 对应Rph
        /// </summary>
        public int PassengerRph { get; set; }

        /// <summary>
        /// 对应FareRouteKey
        /// </summary>
        public string FareRouteKey { get; set; } = "";
        public string ViolationPolicy { get; set; } = "";
        public string ViolationReason { get; set; } = "";
    }

}

/// <summary>
/// UserOrganizationId is a non-nullable Guid, so it reads as Guid.Empty when the body omits it.
/// </summary>
public class DtoPolicyInformation
{
    /// <summary>
    /// 组织层级差标用户ID（可能是差标用户ID也可能是client层级id）
    /// </summary>
    public Guid UserOrganizationId { get; set; }
}
