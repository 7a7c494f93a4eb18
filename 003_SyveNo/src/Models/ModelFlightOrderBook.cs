/*
 * Gathers the booking form's approval, project, over-standard reason and contact values. ToDto
 * merges them with the booker's profile and the flight search state into one DtoBookOrderRequest.
 * Passengers come from flightState.SearchRq, and flight segments come from the selected route and
 * fare of each entry in flightState.SearchRss, so both must be filled before ToDto is called.
 * Fares is handed to the request as the caller set it, while segments and passengers are built on
 * each call.
 */
using BlazorComponent;
using SyveNo.Libraries;
using SyveNo.State;
using Shares.Dtos.DM;
using Shares.Dtos.DM.Extend;
using Shares.Enums;
using System.ComponentModel.DataAnnotations;

namespace SyveNo.Models;

public class ModelFlightOrderBook
{
    /// <summary>
    /// ApprovalInfo - 会议流程单 - 会议流程单ID
    /// </summary>
    public Guid? ApprovalId { get; set; }
    /// <summary>
    /// RequireApprovalNo - 会议流程单单号
    /// </summary>
    public string? ApprovalNo { get; set; } = "";
    /// <summary>
    /// OverStandardReason - 超标原因
    /// </summary>
    public string? OverStandardReason { get; set; } = "";
    /// <summary>
    /// OverStandardReason - 超标原因值
    /// </summary>
    public string? OverStandardReasonValue { get; set; }
    /// <summary>
    /// OverStandardReasonOptions
    /// </summary>
    public List<ModelSelectOption<string>> OverStandardReasonOptions { get; set; } = [];
    /// <summary>
    /// A00Nno - 项目编号
    /// </summary>
    public string ProjectNo { get; set; } = "";
    /// <summary>
    /// A00APTitle - 项目名称
    /// </summary>
    public string ProjectName { get; set; } = "";

    /// <summary>
    /// BookClientNumber - 需同步 - 非必须，0-不需要，1-需要
    /// </summary>
    public bool NeedApprove { get; set; } = true;
    public EnumOrderLevel Level { get; set; } = EnumOrderLevel.自助预订;

    /// <summary>
    /// BookInformation - 预定信息 - 出行方式
    /// </summary>
    public EnumTravelMode TravelMode { get; set; } = EnumTravelMode.因公;
    /// <summary>
    /// BookInformation - 预定信息 - 订单来源
    /// </summary>
    public EnumOrderChannel Channel { get; set; } = EnumOrderChannel.安卓;
    /// <summary>
    /// BookInformation - 预定信息 - 订单类型
    /// </summary>
    public EnumOrderType OrderType { get; set; } = EnumOrderType.机票;

    /// <summary>
    /// Contact预定人联系方式 - 联系方式 - 联系人
    /// </summary>
    [Required]
    [StringLength(50, MinimumLength = 2, ErrorMessage = "联系人姓名须在2-50个字符之间")]
    public string ContactName { get; set; } = "";
    /// <summary>
    /// Contact预定人联系方式 - 联系方式 - 邮箱
    /// </summary>
    [RegularExpression(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$", ErrorMessage = "不准确的邮箱格式")]
    public string? ContactEmail { get; set; }
    /// <summary>
    /// Contact预定人联系方式 - 联系方式 - 手机
    /// </summary>
    [Required]
    [Phone(ErrorMessage = "不准确的手机格式")]
    public string ContactMobile { get; set; } = "";
    public bool IsReadAllPolicy { get; set; } = false;
    /// <summary>
    /// ToDto assigns this list to dto.Fares, so the request and this model refer to the same list
    /// instance.
    /// </summary>
    public List<DtoBookOrderRequest.DtoFare> Fares { get; set; } = [];

    /// <summary>
    /// Requires booker.CurrentOrganization to be non-null, because Policy.UserOrganizationId and
    /// IsOnlyIndividualPay read it without a null-conditional operator. It also requires
    /// flightState.SearchRq.Passengers and flightState.SearchRss to be non-null.
    /// </summary>
    public DtoBookOrderRequest ToDto(ModelUserInfo booker, FlightStateContainer flightState)
    {
        var dto = new DtoBookOrderRequest();
        // The owner fields always describe the booker, never a passenger, and the organization
        // fields use the booker's current organization.
        dto.BookClientNumber = new DtoBookOrderRequest.DtoBookClientNumber
        {
            ApprovalId = ApprovalId,
            ApprovalNo = ApprovalNo,
            ProjectName = ProjectName,
            ProjectNo = ProjectNo,
            ClientId = booker.Client.Id,
            NeedApprove = NeedApprove,

            OwnerId = booker.Id,
            OwnerCode = booker.UserName,
            OwnerName = booker.Name,
            OwnerCompanyId = booker.CurrentOrganization?.CompanyId,
            OwnerCompanyCode = booker.CurrentOrganization?.CompanyCode,
            OwnerCompanyName = booker.CurrentOrganization?.CompanyName,
            OwnerDepartmentId = booker.CurrentOrganization?.DepartmentId,
            OwnerDepartmentCode = booker.CurrentOrganization?.DepartmentCode,
            OwnerDepartmentName = booker.CurrentOrganization?.DepartmentName,
            OwnerSettlementId = booker.CurrentOrganization?.SettlementEntityId,
            OwnerSettlementCode = booker.CurrentOrganization?.SettlementEntityCode,
            OwnerSettlementName = booker.CurrentOrganization?.SettlementEntityName,

            Policy = new DtoPolicyInformation
            {
                UserOrganizationId = booker.CurrentOrganization.Id
            },
        };

        dto.BookInformation.Level = Level;
        dto.BookInformation.TravelMode = TravelMode;
        // The channel comes from SystemChannelHelper.GetChannel() rather than from this model's
        // Channel value.
        dto.BookInformation.Channel = SystemChannelHelper.GetChannel();
        dto.BookInformation.OrderType = OrderType;
        // Individual payment is forced for 因私 travel or when the booker's organization has
        // isCorporatePayment equal to false. For example, 因公 with corporate payment enabled gives
        // false.
        dto.BookInformation.IsOnlyIndividualPay = TravelMode == EnumTravelMode.因私 || booker.CurrentOrganization.isCorporatePayment == false;

        dto.Contact.Email = ContactEmail;
        dto.Contact.Name = ContactName;
        dto.Contact.Mobile = ContactMobile;

        // Each search passenger yields one DtoPassenger plus one FarePassengerPolicy per
        // over-standard item, in the order of SearchRq.Passengers.
        flightState.SearchRq.Passengers.ForEach(p =>
        {
            // Travel is null for every mode except 因公. Under 因公, an outside user is billed to the
            // booker's current organization with no UserId or StaffNumber. An internal passenger
            // uses their own SelectedOrganization, Username as staff number, and CostCenter as
            // both cost-centre code and name. ViolationPolicy joins each over-standard's title and
            // method with ';'. For example, titles A and B with methods X and Y give "AX;BY".
            // Because this Select runs without a null check, OverStandards must be non-null for 因公
            // passengers.
            var passenger = new DtoBookOrderRequest.DtoPassenger
            {
                Rph = p.Rph,
                Gender = p.Gender ?? EnumGenderType.男,
                IDNumber = p.IdNO,
                IDType = p.IdType,
                Mobile = p.Mobile,
                Identity = p.Identity,
                Travel = TravelMode switch
                {
                    not EnumTravelMode.因公 => null,
                    _ => p.IsOutUser ? new DtoBookOrderRequest.DtoPassenger.DtoTravel
                    {
                        UserId = null,
                        CompanyId = booker.CurrentOrganization?.CompanyId,
                        DepartmentId = booker.CurrentOrganization?.DepartmentId,
                        SettlementId = booker.CurrentOrganization?.SettlementEntityId,
                        Extended = new DtoBookOrderRequest.DtoPassenger.DtoTravel.DtoTravelExtend
                        {
                            StaffNumber = null,
                            CostCenterCode = booker.CurrentOrganization?.CostCenterCode,
                            CostCenterName = booker.CurrentOrganization?.CostCenterName,
                            CompanyCode = booker.CurrentOrganization?.CompanyCode,
                            CompanyName = booker.CurrentOrganization?.CompanyName,
                            DepartmentCode = booker.CurrentOrganization?.DepartmentCode,
                            DepartmentName = booker.CurrentOrganization?.DepartmentName,
                            SettlementCode = booker.CurrentOrganization?.SettlementEntityCode,
                            SettlementName = booker.CurrentOrganization?.SettlementEntityName,
                            ViolationPolicy = string.Join(';', p.OverStandards.Select(os => $"{os.OverStandardTitle}{os.Method}"))
                        },
                    }
                    : new DtoBookOrderRequest.DtoPassenger.DtoTravel
                    {
                        UserId = p.UserId,
                        CompanyId = p.SelectedOrganization?.CompanyId,
                        DepartmentId = p.SelectedOrganization?.DepartmentId,
                        SettlementId = p.SelectedOrganization?.SettlementEntityId,
                        Extended = new DtoBookOrderRequest.DtoPassenger.DtoTravel.DtoTravelExtend
                        {
                            UserOrganizationId = p.SelectedOrganization?.Id,
                            StaffNumber = p.Username,
                            CostCenterCode = p.CostCenter,
                            CostCenterName = p.CostCenter,
                            CompanyCode = p.SelectedOrganization?.CompanyCode,
                            CompanyName = p.SelectedOrganization?.CompanyName,
                            DepartmentCode = p.SelectedOrganization?.DepartmentCode,
                            DepartmentName = p.SelectedOrganization?.DepartmentName,
                            SettlementCode = p.SelectedOrganization?.SettlementEntityCode,
                            SettlementName = p.SelectedOrganization?.SettlementEntityName,
                            ViolationPolicy = string.Join(';', p.OverStandards.Select(os => $"{os.OverStandardTitle}{os.Method}"))
                        },
                    }
                },
            };

            // Policies are added for every travel mode, and every item receives the same reason
            // taken from this model, so one reason covers all passengers and fares.
            if (p.OverStandards != null && p.OverStandards.Count > 0)
            {
                foreach (var item in p.OverStandards)
                {
                    // When the chosen reason is "其他", the free text the user typed is sent
                    // instead; a null result becomes an empty string.
                    dto.FarePassengerPolicies.Add(new DtoBookOrderRequest.FarePassengerPolicy
                    {
                        FareRouteKey = item.FareRouteKey,
                        PassengerRph = item.PassengerRph,
                        ViolationPolicy = item.OverStandardTitle,
                        ViolationReason = (OverStandardReasonValue != "其他"
                            ? OverStandardReasonValue
                            : OverStandardReason) ?? ""
                    });
                }
            }

            // The passenger is appended after its policies, but both lists keep the search
            // passengers' order.
            dto.Passengers.Add(passenger);
        });
        dto.Fares = Fares;

        // The segment list is replaced with an empty list so that segments are built only from the
        // current search results.
        dto.FlightSegments = [];

        // rph numbers segments across the whole request and starts at 1 because of the
        // pre-increment, while combinedNumber numbers each search result. For example, two results
        // with 2 and 1 flights give Rph 1, 2, 3 and CombinedNumber "1", "1", "2".
        int rph = 0;
        int combinedNumber = 0;
        foreach (var rs in flightState.SearchRss)
        {
            // The counter increases even when a result has no selected route, so CombinedNumber
            // follows the result's position in SearchRss.
            combinedNumber++;

            // index is the flight's position within its route. 0 marks the first flight and
            // Flights.Count - 1 marks the last, which drives the approval-city and lowest-fare
            // rules below.
            int index = 0;
            // A result with no selected route or fare adds no segments.
            rs.SelectedRouteAndFare?.SelectedRoute?.Flights.ForEach(flight =>
            {
                // The fare basis is matched by FlightRph equal to the flight's Id. When none
                // matches, cabin fields are null and the fare amounts fall back to 0.
                var flightFareBasis = rs.SelectedRouteAndFare?.SelectedFare?.FareBasises
                    .Where(fb => fb.FlightRph == flight.Id).FirstOrDefault();

                // The approval departure city replaces only the first flight's departure, and the
                // approval arrival city replaces only the last flight's arrival. For a two-flight
                // route with both set, segment 1 gets the approval departure and its own arrival,
                // and segment 2 gets its own departure and the approval arrival. DayLowAmount and
                // FlightLowAmount go only on the first flight and are 0 on the rest, so each route
                // carries them once.
                dto.FlightSegments.Add(new DtoBookOrderRequest.DtoPolicySegment
                {
                    FareRouteKey = rs.SelectedRouteAndFare?.SelectedRoute?.Key ?? "",
                    DepartureCityId = !string.IsNullOrWhiteSpace(rs.SelectedRouteAndFare?.DepartureCityIdInApproval) && index == 0 ? rs.SelectedRouteAndFare!.DepartureCityIdInApproval : flight.DepartureCityId,
                    ArrivalCityId = !string.IsNullOrWhiteSpace(rs.SelectedRouteAndFare?.ArrivalCityIdInApproval) && index == rs.SelectedRouteAndFare!.SelectedRoute.Flights.Count - 1 ? rs.SelectedRouteAndFare!.ArrivalCityIdInApproval : flight.ArrivalCityId,
                    ArrivalAirport = flight.ArrivalAirport,
                    ArrivalTime = flight.ArrivalTime,
                    ArrivalUtcTime = flight.ArrivalUtcTime,
                    CabinCode = flightFareBasis?.CabinCode,
                    CabinLevel = flightFareBasis?.CabinLevel,
                    CodeShareNumber = flight.CodeShareFlight?.FlightNumber,
                    CombinedNumber = combinedNumber.ToString(),
                    DepartureAirport = flight.DepartureAirport,
                    DepartureTime = flight.DepartureTime,
                    DepartureUtcTime = flight.DepartureUtcTime,
                    FareExtended = new FlightTripFareExtend
                    {
                        AccountCode = rs.SelectedRouteAndFare?.SelectedFare?.AccountCode,
                        Amount = flightFareBasis?.Amount ?? 0,
                        BasicFare = flightFareBasis?.BasicFare ?? 0,
                        Commission = flightFareBasis?.Commission ?? 0,
                        Discount = flightFareBasis?.Discount ?? 0,
                        FareBasisCode = rs.SelectedRouteAndFare?.SelectedFare?.FareBasisCode,
                        IsAgreement = rs.SelectedRouteAndFare?.SelectedFare?.IsAgreemnt ?? false,
                    },
                    FlightNumber = flight.FlightNumber,
                    Rph = ++rph,
                    Tpm = flight.Tpm,
                    LowestFareExtended = new FlightTripLowestFareExtend
                    {
                        Amount = index == 0 ? rs?.SelectedRouteAndFare?.DayLowAmount ?? 0 : 0,
                        CurrentAmount = index == 0 ? rs?.SelectedRouteAndFare?.FlightLowAmount ?? 0 : 0,
                    }
                });
                // index advances after the segment is added so that the first and last checks
                // apply to the flight just processed.
                index++;
            });
        }

        return dto;
    }
}
