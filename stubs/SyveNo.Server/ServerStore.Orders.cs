// Replacement for the travel back end (not the product's server): orders built from booking requests and the flight
// data, their ticket applications (issue, exchange), payment state, approvals and the test hooks.
using System.Security.Cryptography;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
using static Shares.Dtos.DM.DtoClientOrderDetail;

namespace SyveNo.Server;

public partial class ServerStore
{
    int _serial;
    static readonly EnumTicketApplyState[] OpenApplyStates = [EnumTicketApplyState.待审批, EnumTicketApplyState.处理中];

    string NextNumber(string prefix) => $"{prefix}{DateTime.Now:yyMMdd}{Interlocked.Increment(ref _serial):D4}";
    static string NewTicketNo() => $"999-{RandomNumberGenerator.GetInt32(100000, 1000000)}{RandomNumberGenerator.GetInt32(0, 10000):D4}";

    public bool CanSee(SeedUser user, DtoClientOrderDetail order) => order.OwnerId == user.Id || order.Travels.Any(t => t.UserId == user.Id);

    public DtoClientOrderDetail? VisibleOrder(SeedUser user, Guid orderId) => Orders.FirstOrDefault(o => o.Id == orderId && CanSee(user, o));

    #region booking
    /// <summary>Builds and stores an order from the booking request and the flight data; the reason when refused.</summary>
    public (DtoClientOrderDetail? Order, string Message) Book(SeedUser booker, DtoBookOrderRequest req, Guid? id = null, string? orderNo = null, DateTimeOffset? createTime = null)
    {
        if (req.Passengers.Count == 0)
            return (null, "请选择乘机人");
        if (req.Fares.Count == 0)
            return (null, "请选择航班舱位");
        foreach (var p in req.Passengers)
        {
            if (string.IsNullOrWhiteSpace(p.Name) || string.IsNullOrWhiteSpace(p.IDNumber))
                return (null, "请先完善乘机人信息");
            if (p.IDType == EnumIDType.身份证 && !Common.StringHelper.IdVerify(p.IDNumber))
                return (null, $"乘机人{p.Name}的身份证号码不正确");
            if (p.Travel?.UserId is Guid userId && User(userId) == null)
                return (null, $"乘机人{p.Name}不是本企业员工");
        }
        var fares = new List<(ModelOneFlightRoute Route, DtoFlightRouteRet.DtoFlightRouteFare Fare, List<DtoBookOrderRequest.DtoPassenger> Passengers)>();
        foreach (var f in req.Fares)
        {
            var route = FindRoute(f.RouteKey);
            var fare = route?.Fares.FirstOrDefault(x => x.FareBasisCode == f.FareBasisCode);
            if (route == null || fare == null)
                return (null, "所选航班舱位已不可预订，请重新查询");
            var passengers = f.PassengerRphs.Count == 0 ? req.Passengers : req.Passengers.Where(p => f.PassengerRphs.Contains(p.Rph)).ToList();
            if (passengers.Count == 0)
                return (null, "请选择乘机人");
            fares.Add((route, fare, passengers));
        }
        lock (Gate)
        {
            var taken = new List<(ModelOneFlightRoute, DtoFlightRouteRet.DtoFlightRouteFare, int)>();
            foreach (var (route, fare, passengers) in fares)
            {
                if (!TakeSeats(route, fare, passengers.Count))
                {
                    taken.ForEach(t => ReleaseSeats(t.Item1.Key, t.Item2.CabinCode, t.Item3));
                    return (null, $"{route.Flights[0].FlightNumber}航班{fare.CabinCode}舱剩余座位不足，请重新选择");
                }
                taken.Add((route, fare, passengers.Count));
            }
            var now = createTime ?? DateTimeOffset.Now;
            var org = Data.Organizations.FirstOrDefault(o => o.Id == req.BookClientNumber.Policy?.UserOrganizationId) ?? MainOrganization(booker);
            var isReturn = fares.Count == 2 && fares[0].Route.DepartureCityId == fares[1].Route.ArrivalCityId && fares[0].Route.ArrivalCityId == fares[1].Route.DepartureCityId;
            var order = new DtoClientOrderDetail
            {
                Id = id ?? Guid.NewGuid(), OrderNo = orderNo ?? NextNumber("SY"), CreateTime = now, Level = req.BookInformation.Level,
                Type = isReturn ? EnumOrderFlightTripType.往返 : EnumOrderFlightTripType.单程, TravelMode = req.BookInformation.TravelMode,
                PaymentType = req.BookInformation.IsOnlyIndividualPay || req.BookInformation.TravelMode == EnumTravelMode.因私 ? EnumOrderPaymentType.个人支付 : EnumOrderPaymentType.公司支付,
                Channel = req.BookInformation.Channel, State = EnumOrderState.已订座, ClientId = Company.Id, OwnerId = booker.Id,
                NumberExtended = new ClientOrderNumberExtend
                {
                    ClientCode = Company.Code, ClientName = Company.Name, OwnerCode = booker.UserName, OwnerName = booker.Name,
                    ExternalNo = req.BookClientNumber.ExternalNo, LinkOrderId = req.BookClientNumber.LinkOrderId, UserOrganizationId = org.Id
                },
                ContactExtended = new ClientOrderContactExtend { Name = req.Contact.Name, Mobile = req.Contact.Mobile, Email = req.Contact.Email ?? "" },
                Extended = new ClientOrderExtend(), FlightTicketApplies = []
            };
            var passengerIds = req.Passengers.ToDictionary(p => p.Rph, _ => Guid.NewGuid());
            order.Passengers = req.Passengers.Select(p => new DtoClientOrderPassenger
            {
                Id = passengerIds[p.Rph], Name = p.Name, Nickname = p.Nickname ?? "", PassengerType = p.PassengerType, IDType = p.IDType, IDNumber = p.IDNumber,
                Gender = p.Gender, Mobile = p.Mobile, Email = p.Email,
                Identity = p.Identity == null ? null! : new DtoClientOrderPassenger.ClientPassengerIdentity
                {
                    Surname = p.Identity.Surname, GivenName = p.Identity.GivenName, MiddleName = p.Identity.MiddleName, BirthDate = p.Identity.BirthDate,
                    Nationality = p.Identity.Nationality, IssuingCountry = p.Identity.IssuingCountry, ExpireDate = p.Identity.ExpireDate
                }
            }).ToList();
            var apply = NewApply(EnumTicketApplyType.出票, booker, now);
            foreach (var (route, fare, passengers) in fares)
            {
                var tripKey = AddTrips(order, route, fare);
                foreach (var p in passengers)
                {
                    var policy = req.FarePassengerPolicies.FirstOrDefault(x => x.PassengerRph == p.Rph && x.FareRouteKey == route.Key);
                    var ticket = AddTicket(order, route, fare, tripKey, passengerIds[p.Rph], now, p.Travel?.UserId == booker.Id ? EnumOrderScope.本人 : EnumOrderScope.他人);
                    AddTravel(order, ticket, p.Travel, req.BookClientNumber, policy);
                    AddFees(order, ticket.Id, now, [("票价", EnumOrderFeeType.票价, fare.TotalAmount), ("税费", EnumOrderFeeType.税费, fare.TotalTaxes.Sum(t => t.Amount)), ("服务费", EnumOrderFeeType.服务费, fare.ServiceFee)]);
                    apply.TicketIds.Add(ticket.Id);
                }
            }
            apply.Amount = apply.UnPaidAmount = order.Fees.Sum(f => f.Amount);
            apply.Extended.HoldTime = now.AddMinutes(30);
            order.FlightTicketApplies.Add(apply);
            var needApproval = order.TravelMode == EnumTravelMode.因公 && req.BookClientNumber.NeedApprove && ApproverRule(EnumApprovalOrderType.国内机票, org.Id).IsNeedApproval;
            if (needApproval)
            {
                SetApply(apply, EnumTicketApplyState.待审批, EnumHandleType.需审批);
                apply.Extended.ApproveType = EnumApproveType.线上审批;
                var title = $"{booker.Name}发起的{string.Join("、", fares.Select(f => f.Route.Flights[0].DepartureCityName + "-" + f.Route.Flights[^1].ArrivalCityName))}的国内机票预订申请";
                AddApproval(booker.Id, EnumApprovalOrderType.国内机票, title, order.Id, [apply.Id], org.Id, apply.Extended.HoldTime, now);
            }
            else if (order.PaymentType == EnumOrderPaymentType.个人支付)
                SetApply(apply, EnumTicketApplyState.处理中, EnumHandleType.需支付);
            else
            {
                SetApply(apply, EnumTicketApplyState.处理中, EnumHandleType.处理中);
                order.State = EnumOrderState.出票中;
            }
            Refresh(order);
            Orders.Add(order);
            return (order, "预订成功");
        }
    }

    DtoFlightTicketApply NewApply(EnumTicketApplyType type, SeedUser owner, DateTimeOffset now) => new()
    {
        Id = Guid.NewGuid(), ApplyNo = NextNumber(type == EnumTicketApplyType.出票 ? "CP" : "GQ"), Type = type, ApplyTime = now, CreateTime = now,
        PaidState = EnumPaidState.未支付, Extended = new DtoFlightTicketApply.ClientFlightTicketApplyExtend { OwnerCode = owner.UserName, OwnerName = owner.Name, ApproveType = EnumApproveType.无需审批 }
    };

    static void SetApply(DtoFlightTicketApply apply, EnumTicketApplyState state, EnumHandleType handle)
    {
        apply.Extended.PreState = apply.State;
        apply.State = state;
        apply.HandleType = handle;
    }

    Guid AddTrips(DtoClientOrderDetail order, ModelOneFlightRoute route, DtoFlightRouteRet.DtoFlightRouteFare fare)
    {
        var key = Guid.NewGuid();
        for (var i = 0; i < route.Flights.Count; i++)
        {
            var f = route.Flights[i];
            var basis = fare.FareBasises.FirstOrDefault(b => b.FlightRph == f.Id) ?? fare.FareBasises[0];
            var schedule = ParseRouteKey(route.Key)?.Schedule;
            order.FlightTrips.Add(new DtoClientOrderFlightTrip
            {
                Id = Guid.NewGuid(), Key = key, DepartureAirport = f.DepartureAirport, ArrivalAirport = f.ArrivalAirport, FlightNumber = f.FlightNumber,
                DepartureTime = f.DepartureTime, ArrivalTime = f.ArrivalTime, Carrier = f.Airline, CabinLevel = basis.CabinLevel, Type = order.Type,
                LocalDepartureTime = new DateTimeOffset(f.DepartureTime, ChinaOffset), LocalArrivalTime = new DateTimeOffset(f.ArrivalTime, ChinaOffset),
                Extended = new DtoClientOrderFlightTrip.ClientFlightTripExtend
                {
                    Tpm = f.Tpm, Duration = schedule?.Min ?? 0, AircraftModel = f.AircraftModelDesc, AircraftModelDesc = f.AircraftModelDesc, CarrierName = f.AirlineName,
                    CodeShareNumber = f.CodeShareFlight?.FlightNumber, BasicCabin = basis.CabinCode, ShowCabinCode = basis.CabinCode,
                    DepartureAirportName = f.DepartureAirportName, DepartureCityName = f.DepartureCityName, DepartureTerminal = f.DepartureTerminal,
                    DepartureCountry = "CN", DepartureCountryName = "中国", ArrivalAirportName = f.ArrivalAirportName, ArrivalCityName = f.ArrivalCityName,
                    ArrivalTerminal = f.ArrivalTerminal, ArrivalCountry = "CN", ArrivalCountryName = "中国", IsDomesticSegment = true,
                    // Only a connection to the next flight of the same route is marked; the app starts a new route after a null.
                    IsSameTransitAirport = i < route.Flights.Count - 1 ? f.IsSameTransitAirport : null, TransitDuration = f.TransitDuration,
                    TransitDurationName = f.TransitDurationName, Stopovers = f.StopOver?.Select((s, n) => new DtoClientOrderFlightTrip.DtoFlightTripStopover
                    {
                        Rph = n + 1, StopCountry = "CN", StopCountryName = "中国", StopCityName = s.StopCityName, StopTimeName = s.StopTimeName
                    }).ToList() ?? [],
                    MealName = f.IsMeal ? "有餐食" : "", DurationName = f.DurationName, CabinLevelName = basis.CabinLevelName, AirlineName = f.AirlineName
                },
                FareExtended = new DtoClientOrderFlightTrip.ClientFlightTripFareExtend
                {
                    Amount = basis.Amount, IsAgreement = fare.IsAgreemnt, AccountCode = fare.AccountCode, YFare = schedule?.Y ?? basis.Amount, BasicFare = basis.BasicFare,
                    Discount = basis.Discount, RefundMatrix = basis.RefundMatrix!, ReissueMatrix = basis.ReissueMatrix!
                },
                LowestFareExtended = new DtoClientOrderFlightTrip.ClientFlightTripLowestFareExtend { Amount = route.Amount, CurrentAmount = route.Amount }
            });
        }
        return key;
    }

    DtoClientOrderFlightTicket AddTicket(DtoClientOrderDetail order, ModelOneFlightRoute route, DtoFlightRouteRet.DtoFlightRouteFare fare, Guid tripKey, Guid passengerId, DateTimeOffset now, EnumOrderScope scope)
    {
        var ticket = new DtoClientOrderFlightTicket
        {
            Id = Guid.NewGuid(), Key = tripKey, PassengerId = passengerId, TravelId = Guid.NewGuid(), Scope = scope, BookTime = now, State = EnumOrderFlightTicketState.预订中,
            Extended = new DtoClientOrderFlightTicket.ClientFlightTicketExtend
            {
                Amount = fare.TotalAmount, CabinLevel = fare.FareBasises[0].CabinLevel, YFare = ParseRouteKey(route.Key)?.Schedule.Y ?? fare.TotalAmount,
                BasicFare = fare.FareBasises[0].BasicFare, TripLowestAmount = route.Amount, DayLowestAmount = route.Amount, Discount = fare.MaxDiscount,
                FirstDepartureDate = DateOnly.FromDateTime(route.DepartureTime), FirstDepartureTime = TimeOnly.FromDateTime(route.DepartureTime),
                FareBasisCode = fare.FareBasisCode, HoldTime = now.AddMinutes(30)
            }
        };
        order.FlightTickets.Add(ticket);
        return ticket;
    }

    void AddTravel(DtoClientOrderDetail order, DtoClientOrderFlightTicket ticket, DtoBookOrderRequest.DtoPassenger.DtoTravel? travel, DtoBookOrderRequest.DtoBookClientNumber number, DtoBookOrderRequest.FarePassengerPolicy? policy)
    {
        var e = travel?.Extended;
        order.Travels.Add(new DtoClientOrderTravel
        {
            Id = ticket.TravelId, Key = ticket.Id, OrderType = EnumOrderType.机票, UserId = travel?.UserId, ApprovalId = number.ApprovalId, CostCenterId = travel?.CostCenterId,
            CompanyId = travel?.CompanyId, DepartmentId = travel?.DepartmentId, SettlementId = travel?.SettlementId,
            Extended = new DtoClientOrderTravel.ClientTravelExtend
            {
                UserOrganizationId = e?.UserOrganizationId, StaffNumber = e?.StaffNumber, ApprovalNo = number.ApprovalNo, CostCenterCode = e?.CostCenterCode,
                CostCenterName = e?.CostCenterName, CompanyCode = e?.CompanyCode, CompanyName = e?.CompanyName, DepartmentCode = e?.DepartmentCode,
                DepartmentName = e?.DepartmentName, SettlementCode = e?.SettlementCode, SettlementName = e?.SettlementName, ProjectNo = number.ProjectNo,
                ProjectName = number.ProjectName, ExpenseCategory = e?.ExpenseCategory, ViolationPolicy = policy?.ViolationPolicy ?? e?.ViolationPolicy,
                ViolationReason = policy?.ViolationReason ?? e?.ViolationReason
            }
        });
    }

    static void AddFees(DtoClientOrderDetail order, Guid ticketId, DateTimeOffset now, IEnumerable<(string Name, EnumOrderFeeType Type, decimal Amount)> fees)
    {
        foreach (var (name, type, amount) in fees.Where(f => f.Amount != 0))
            order.Fees.Add(new DtoClientOrderFee
            {
                Id = Guid.NewGuid(), Key = ticketId, Tag = name, Name = name, FeeType = type, Amount = amount, FeeDate = DateOnly.FromDateTime(now.DateTime),
                Extended = new DtoClientOrderFee.ClientFeeExtend { PaymentType = order.PaymentType }
            });
    }

    /// <summary>Recomputes the order's amounts, payment state, handling and the name of its latest change application.</summary>
    static void Refresh(DtoClientOrderDetail order)
    {
        var issue = order.FlightTicketApplies.First(a => a.Type == EnumTicketApplyType.出票);
        if (order.State == EnumOrderState.已订座 && issue.State == EnumTicketApplyState.处理中 && issue.HandleType == EnumHandleType.处理中)
            order.State = EnumOrderState.出票中;
        var counted = order.FlightTicketApplies.Where(a => a == issue || (a.State != EnumTicketApplyState.已取消 && a.State != EnumTicketApplyState.已拒绝)).ToList();
        order.TotalAmount = counted.Sum(a => a.Amount);
        order.PaidInAmount = counted.Sum(a => a.PaidAmount);
        order.UnPaidInAmount = order.State == EnumOrderState.已取消 ? 0 : order.TotalAmount - order.PaidInAmount;
        order.PaidState = order.PaidInAmount > 0 && order.PaidInAmount >= order.TotalAmount ? EnumPaidState.已支付
            : order.PaidInAmount > 0 ? EnumPaidState.部分支付
            : order.PaymentType == EnumOrderPaymentType.公司支付 && order.State == EnumOrderState.出票中 ? EnumPaidState.无需支付
            : EnumPaidState.未支付;
        order.PaidStateName = order.PaidState.ToString();
        var open = order.FlightTicketApplies.Where(a => OpenApplyStates.Contains(a.State)).OrderByDescending(a => a.CreateTime).ToList();
        // A ticketed order stays 已出票 while change applications wait (each carries its own handling; the details show
        // their pay and approval buttons in the ticketed order's footer).
        order.HandleType = order.State == EnumOrderState.已出票 ? EnumHandleType.已出票
            : open.Select(a => a.HandleType).FirstOrDefault(h => h is EnumHandleType.需审批 or EnumHandleType.需支付 or EnumHandleType.需补充, open.FirstOrDefault()?.HandleType ?? EnumHandleType.无);
        var change = order.FlightTicketApplies.Where(a => a.Type != EnumTicketApplyType.出票).MaxBy(a => a.CreateTime);
        order.FlightTicketApplyTypeName = change == null ? "" : change.Type + (change.State switch
        {
            EnumTicketApplyState.待审批 => "待审批", EnumTicketApplyState.处理中 => change.HandleType == EnumHandleType.需支付 ? "待支付" : "处理中",
            EnumTicketApplyState.已完成 => "已完成", EnumTicketApplyState.已取消 => "已取消", _ => "已拒绝"
        });
    }
    #endregion

    #region tickets, payment and cancelling
    /// <summary>Issues the tickets of the order's issue application: tickets numbered, paid, order ticketed.</summary>
    public bool IssueTickets(Guid orderId)
    {
        lock (Gate)
        {
            var order = Orders.FirstOrDefault(o => o.Id == orderId);
            var apply = order?.FlightTicketApplies.FirstOrDefault(a => a.Type == EnumTicketApplyType.出票 && OpenApplyStates.Contains(a.State));
            if (order == null || apply == null)
                return false;
            Pay(order, apply, order.PaymentType == EnumOrderPaymentType.公司支付 ? "企业月结" : "个人支付");
            SetApply(apply, EnumTicketApplyState.已完成, EnumHandleType.已出票);
            apply.Extended.ApproveType ??= EnumApproveType.无需审批;
            foreach (var ticket in order.FlightTickets.Where(t => apply.TicketIds.Contains(t.Id)))
            {
                ticket.State = EnumOrderFlightTicketState.已出票;
                ticket.TicketNo = NewTicketNo();
                ticket.IssueTime = DateTimeOffset.Now;
            }
            order.State = EnumOrderState.已出票;
            foreach (var record in Approvals.Where(r => r.ApplicationIds.Contains(apply.Id) && r.Detail.State == EnumApprovalOrderState.待审批))
                Decide(record, true);
            Refresh(order);
            return true;
        }
    }

    void Pay(DtoClientOrderDetail order, DtoFlightTicketApply apply, string payment)
    {
        if (apply.UnPaidAmount > 0)
            order.Payments.Add(new DtoClientOrderPayment { Id = Guid.NewGuid(), Name = payment, Number = NextNumber("PAY"), Amount = apply.UnPaidAmount, PayTime = DateTimeOffset.Now });
        apply.PaidAmount = apply.Amount;
        apply.UnPaidAmount = 0;
        apply.PaidState = EnumPaidState.已支付;
    }

    /// <summary>Test hook (no HTTP path reaches it): marks the order's applications waiting for payment as paid.</summary>
    public bool MarkPaidForTest(Guid orderId, Guid? applyId = null)
    {
        lock (Gate)
        {
            var order = Orders.FirstOrDefault(o => o.Id == orderId);
            var applies = order?.FlightTicketApplies.Where(a => a.HandleType == EnumHandleType.需支付 && (applyId == null || a.Id == applyId)).ToList();
            if (order == null || applies == null || applies.Count == 0)
                return false;
            foreach (var apply in applies)
            {
                Pay(order, apply, "个人支付");
                SetApply(apply, EnumTicketApplyState.处理中, EnumHandleType.处理中);
            }
            Refresh(order);
            return true;
        }
    }

    public DtoOrderCanPayResponse? CanPay(SeedUser user, Guid orderId, Guid applyId)
    {
        lock (Gate)
        {
            var order = VisibleOrder(user, orderId);
            if (order == null)
                return null;
            var apply = order.FlightTicketApplies.FirstOrDefault(a => a.Id == applyId);
            return new DtoOrderCanPayResponse
            {
                OrderId = order.Id, FlightTicketApplyId = apply?.Id, Keys = apply?.TicketIds.ToList() ?? order.FlightTickets.Select(t => t.Id).ToList(),
                HandleType = apply?.HandleType ?? order.HandleType, PaidState = apply?.PaidState ?? order.PaidState,
                UnPaidInAmount = apply?.UnPaidAmount ?? order.UnPaidInAmount, PaidInAmount = apply?.PaidAmount ?? order.PaidInAmount
            };
        }
    }

    /// <summary>Cancels an order while nothing is paid or ticketed; null when done, else the reason.</summary>
    public string? CancelOrder(SeedUser user, Guid orderId)
    {
        lock (Gate)
        {
            var order = VisibleOrder(user, orderId);
            if (order == null)
                return "未找到该订单或无权操作";
            if (order.State is not (EnumOrderState.订座中 or EnumOrderState.已订座) || order.PaidInAmount > 0)
                return $"订单{order.State}，不能取消";
            order.State = EnumOrderState.已取消;
            foreach (var apply in order.FlightTicketApplies.Where(a => OpenApplyStates.Contains(a.State)))
                CloseApply(order, apply);
            Refresh(order);
            return null;
        }
    }

    /// <summary>Cancels one application: an issue application cancels the order, a change one only itself.</summary>
    public string? CancelApply(SeedUser user, Guid orderId, Guid applyId)
    {
        lock (Gate)
        {
            var order = VisibleOrder(user, orderId);
            var apply = order?.FlightTicketApplies.FirstOrDefault(a => a.Id == applyId);
            if (order == null || apply == null)
                return "未找到该申请或无权操作";
            if (!OpenApplyStates.Contains(apply.State) || apply.PaidAmount > 0 || apply.HandleType == EnumHandleType.已出票)
                return $"申请{apply.State}，不能取消";
            if (apply.Type == EnumTicketApplyType.出票)
                return CancelOrder(user, orderId);
            CloseApply(order, apply);
            Refresh(order);
            return null;
        }
    }

    void CloseApply(DtoClientOrderDetail order, DtoFlightTicketApply apply)
    {
        SetApply(apply, EnumTicketApplyState.已取消, EnumHandleType.无);
        foreach (var ticket in order.FlightTickets.Where(t => apply.TicketIds.Contains(t.Id) && t.State == EnumOrderFlightTicketState.预订中))
        {
            ticket.State = EnumOrderFlightTicketState.已取消;
            var trip = order.FlightTrips.First(t => t.Key == ticket.Key);
            ReleaseSeats(RouteKey(trip.FlightNumber ?? "", DateOnly.FromDateTime(trip.DepartureTime)), ticket.Extended.FareBasisCode, 1);
        }
        foreach (var record in Approvals.Where(r => r.ApplicationIds.Contains(apply.Id) && r.Detail.State == EnumApprovalOrderState.待审批))
            record.Detail.State = EnumApprovalOrderState.已取消;
    }
    #endregion

    #region exchange
    /// <summary>The chosen tickets of a ticketed order and the trips they cover; the reason when they can't be changed.</summary>
    public (List<DtoClientOrderFlightTicket> Tickets, List<DtoClientOrderFlightTrip> Trips, string Message) ExchangeTickets(DtoClientOrderDetail order, IEnumerable<Guid> ticketIds)
    {
        var tickets = order.FlightTickets.Where(t => ticketIds.Contains(t.Id)).ToList();
        if (tickets.Count == 0 || tickets.Count != ticketIds.Distinct().Count())
            return ([], [], "请选择要改签的机票");
        if (tickets.Any(t => t.State != EnumOrderFlightTicketState.已出票))
            return ([], [], "只有已出票的机票可以改签");
        if (tickets.Select(t => t.Key).Distinct().Count() > 1)
            return ([], [], "相同行程方可一起改签");
        var busy = order.FlightTicketApplies.Any(a => a.Type == EnumTicketApplyType.改签 && OpenApplyStates.Contains(a.State)
            && order.FlightTickets.Any(t => a.TicketIds.Contains(t.Id) && t.Extended.OriginalTicketId is Guid original && ticketIds.Contains(original)));
        if (busy)
            return ([], [], "所选机票已有处理中的改签申请");
        return (tickets, order.FlightTrips.Where(t => t.Key == tickets[0].Key).ToList(), "");
    }

    /// <summary>Sets the change prices of a fare for the old tickets: fare difference, change fee by the old cabin's rule, service fee.</summary>
    public void PriceExchange(DtoFlightRouteRet.DtoFlightRouteFare fare, DtoClientOrderFlightTicket oldTicket, DateTime oldDeparture, bool voluntary = true)
    {
        var rule = Cabin(oldTicket.Extended.FareBasisCode)?.Change ?? [0, 0];
        fare.FareDifference = Math.Max(0, fare.TotalAmount - oldTicket.Extended.Amount);
        fare.TaxDifference = 0;
        fare.ExchangeFee = voluntary ? Math.Round(oldTicket.Extended.Amount * FeePercent(rule, oldDeparture) / 100m, 0) : 0;
        fare.ExchangeAmount = fare.FareDifference + fare.TaxDifference + fare.ExchangeFee;
        fare.ServiceFee = ExchangeServiceFee;
    }

    public (List<ModelOneFlightRoute>? Routes, string Message) ExchangeSearch(SeedUser user, DtoOrderFlightExchangeSearchReq req)
    {
        if (req.DepartureDate < Today || req.DepartureDate > Today.AddDays(FlightDays))
            return (null, "无效的改期日期");
        lock (Gate)
        {
            var order = VisibleOrder(user, req.OrderId);
            if (order == null)
                return (null, "未找到该订单或无权操作");
            var (tickets, trips, message) = ExchangeTickets(order, req.Tickets.Select(t => t.Id));
            if (tickets.Count == 0)
                return (null, message);
            var from = Airport(trips[0].DepartureAirport)!.CityCode;
            var to = Airport(trips[^1].ArrivalAirport)!.CityCode;
            var routes = SearchFlights(from, to, req.DepartureDate).Where(r => r.Key != RouteKey(trips[0].FlightNumber ?? "", DateOnly.FromDateTime(trips[0].DepartureTime))).ToList();
            routes.ForEach(r => r.Fares.ToList().ForEach(f => PriceExchange(f, tickets[0], trips[0].DepartureTime)));
            routes.ForEach(r => r.Amount = r.Fares.Min(f => f.ExchangeAmount));
            return (routes, "");
        }
    }

    /// <summary>Stores a change application on the order: new trips and tickets, the price difference as its amount.</summary>
    public (DtoFlightTicketApply? Apply, string Message) CreateExchange(SeedUser user, DtoCreateTicketExchangeApplyReq req, DateTimeOffset? now = null)
    {
        if (req.ApplyNumber == null || req.FlightTicketKeys == null)
            return (null, "请求无效");
        if (string.IsNullOrWhiteSpace(req.Reason))
            return (null, "请先选择改期原因");
        var route = FindRoute(req.ApplyNumber.RouteKey);
        var fare = route?.Fares.FirstOrDefault(f => f.FareBasisCode == req.ApplyNumber.FareBasisCode) ?? route?.Fares.FirstOrDefault(f => req.FlightSegments.Any(s => s.CabinCode == f.CabinCode));
        if (route == null || fare == null)
            return (null, "所选航班舱位已不可预订，请重新查询");
        lock (Gate)
        {
            var order = VisibleOrder(user, req.OrderId);
            if (order == null)
                return (null, "未找到该订单或无权操作");
            var (tickets, trips, message) = ExchangeTickets(order, req.FlightTicketKeys);
            if (tickets.Count == 0)
                return (null, message);
            if (Airport(trips[0].DepartureAirport)?.CityCode != Airport(route.Flights[0].DepartureAirport)?.CityCode
                || Airport(trips[^1].ArrivalAirport)?.CityCode != Airport(route.Flights[^1].ArrivalAirport)?.CityCode)
                return (null, "改签须为相同出发和到达城市的航班");
            if (!TakeSeats(route, fare, tickets.Count))
                return (null, "所选舱位剩余座位不足，请重新选择");
            var time = now ?? DateTimeOffset.Now;
            var apply = NewApply(EnumTicketApplyType.改签, user, time);
            apply.Extended.Reason = req.Reason;
            apply.Extended.IsVoluntary = req.ApplyNumber.IsVoluntary;
            var tripKey = AddTrips(order, route, fare);
            foreach (var old in tickets)
            {
                var priced = new DtoFlightRouteRet.DtoFlightRouteFare { TotalAmount = fare.TotalAmount };
                PriceExchange(priced, old, trips[0].DepartureTime, req.ApplyNumber.IsVoluntary);
                var ticket = AddTicket(order, route, fare, tripKey, old.PassengerId, time, old.Scope);
                ticket.Extended.OriginalTicketId = old.Id;
                ticket.Extended.OriginalTicketNo = old.TicketNo;
                var oldTravel = order.Travels.FirstOrDefault(t => t.Key == old.Id);
                // The app names each ticket's travel by its trip key, in the order of FlightTicketKeys.
                var travel = req.Travels.FirstOrDefault(t => t.TicketKey == old.Id)
                    ?? (req.Travels.Count == req.FlightTicketKeys.Count ? req.Travels[req.FlightTicketKeys.IndexOf(old.Id)] : null);
                order.Travels.Add(new DtoClientOrderTravel
                {
                    Id = ticket.TravelId, Key = ticket.Id, OrderType = EnumOrderType.机票, UserId = oldTravel?.UserId, ApprovalId = req.ApplyNumber.ApprovalId ?? oldTravel?.ApprovalId,
                    CostCenterId = oldTravel?.CostCenterId, CompanyId = oldTravel?.CompanyId, DepartmentId = oldTravel?.DepartmentId, SettlementId = oldTravel?.SettlementId,
                    Extended = new DtoClientOrderTravel.ClientTravelExtend
                    {
                        UserOrganizationId = travel?.Extended.UserOrganizationId ?? oldTravel?.Extended?.UserOrganizationId, StaffNumber = oldTravel?.Extended?.StaffNumber,
                        ApprovalNo = oldTravel?.Extended?.ApprovalNo, CompanyCode = oldTravel?.Extended?.CompanyCode, CompanyName = oldTravel?.Extended?.CompanyName,
                        DepartmentCode = oldTravel?.Extended?.DepartmentCode, DepartmentName = oldTravel?.Extended?.DepartmentName,
                        ViolationPolicy = travel?.Extended.ViolationPolicy, ViolationReason = travel?.Extended.ViolationReason
                    }
                });
                AddFees(order, ticket.Id, time, [("票价差", EnumOrderFeeType.票价, priced.FareDifference), ("改期费", EnumOrderFeeType.改签费, priced.ExchangeFee), ("服务费", EnumOrderFeeType.服务费, priced.ServiceFee)]);
                apply.TicketIds.Add(ticket.Id);
                apply.Amount += priced.ExchangeAmount + priced.ServiceFee;
            }
            apply.UnPaidAmount = apply.Amount;
            apply.Extended.HoldTime = time.AddMinutes(30);
            var org = req.ApplyNumber.Policy?.UserOrganizationId is Guid id && id != Guid.Empty ? id : MainOrganization(user).Id;
            if (req.ApplyNumber.NeedApprove && ApproverRule(EnumApprovalOrderType.国内机票改签, org).IsNeedApproval)
                SetApply(apply, EnumTicketApplyState.待审批, EnumHandleType.需审批);
            else
                SetApply(apply, EnumTicketApplyState.处理中, apply.Amount > 0 ? EnumHandleType.需支付 : EnumHandleType.处理中);
            order.FlightTicketApplies.Add(apply);
            Refresh(order);
            return (apply, "改签申请已提交");
        }
    }
    #endregion

    #region approvals
    ApprovalRecord AddApproval(Guid creatorId, EnumApprovalOrderType type, string title, Guid key, List<Guid> applicationIds, Guid organizationId, DateTimeOffset? expired, DateTimeOffset now)
    {
        var rule = ApproverRule(type, organizationId);
        var record = new ApprovalRecord
        {
            CreatorId = creatorId, Key = key, ApplicationIds = applicationIds, ExpiredTime = expired, CreateTime = now,
            Detail = new DtoApprovalOrderDetailRes
            {
                Id = Guid.NewGuid(), Title = title, Type = type, State = EnumApprovalOrderState.待审批,
                ResultList = rule.ApproverList.Select(l => new DtoApprovalOrderResult
                {
                    Sort = l.Sort, UserInfoList = l.UserInfoList.Select(u => new DtoApprovalOrderResultUser { UserName = u.UserName }).ToList()
                }).ToList()
            }
        };
        Approvals.Add(record);
        return record;
    }

    /// <summary>Sends applications of the order for approval; the new record's id, or the reason it was refused.</summary>
    public (Guid? Id, string Message) CreateApproval(SeedUser user, DtoCreateApprovalOrder req)
    {
        if (req.Extended?.ApplicationIdList is not { Count: > 0 } ids)
            return (null, "请先选择待送审的申请");
        lock (Gate)
        {
            var order = VisibleOrder(user, req.Key);
            if (order == null)
                return (null, "未找到该订单或无权操作");
            var applies = order.FlightTicketApplies.Where(a => ids.Contains(a.Id)).ToList();
            if (applies.Count != ids.Count || applies.Any(a => a.HandleType != EnumHandleType.需审批))
                return (null, "所选申请不是待送审状态");
            if (Approvals.Any(r => r.Detail.State == EnumApprovalOrderState.待审批 && r.ApplicationIds.Intersect(ids).Any()))
                return (null, "所选申请已在审批中");
            var rule = ApproverRule(req.Type, req.UserOrganizationId);
            if (!rule.IsNeedApproval || rule.ApproverList.Count == 0)
                return (null, "未配置该类型的审批规则，无需送审");
            applies.ForEach(a => a.Extended.ApproveType = EnumApproveType.线上审批);
            var title = string.IsNullOrWhiteSpace(req.Title) ? $"{user.Name}的{req.Type}申请" : req.Title;
            return (AddApproval(user.Id, req.Type, title, order.Id, ids, req.UserOrganizationId, req.ExpiredTime, DateTimeOffset.Now).Detail.Id, "送审成功");
        }
    }

    public IEnumerable<ApprovalRecord> VisibleApprovals(SeedUser user) =>
        Approvals.Where(r => r.CreatorId == user.Id || VisibleOrder(user, r.Key) != null);

    public string? CancelApproval(SeedUser user, Guid id)
    {
        lock (Gate)
        {
            var record = Approvals.FirstOrDefault(r => r.Detail.Id == id && r.CreatorId == user.Id);
            if (record == null)
                return "未找到该审批单或无权操作";
            if (record.Detail.State != EnumApprovalOrderState.待审批)
                return $"审批单{record.Detail.State}，不能取消";
            record.Detail.State = EnumApprovalOrderState.已取消;
            return null;
        }
    }

    /// <summary>Test hook (no HTTP path reaches it): the approvers decide; passed applications go on to payment or processing.</summary>
    public bool DecideApprovalForTest(Guid approvalOrderId, bool pass)
    {
        lock (Gate)
        {
            var record = Approvals.FirstOrDefault(r => r.Detail.Id == approvalOrderId && r.Detail.State == EnumApprovalOrderState.待审批);
            var order = Orders.FirstOrDefault(o => o.Id == record?.Key);
            if (record == null || order == null)
                return false;
            Decide(record, pass);
            foreach (var apply in order.FlightTicketApplies.Where(a => record.ApplicationIds.Contains(a.Id) && a.HandleType == EnumHandleType.需审批))
            {
                if (!pass)
                    CloseApply(order, apply);
                else if (apply.UnPaidAmount > 0 && (apply.Type != EnumTicketApplyType.出票 || order.PaymentType == EnumOrderPaymentType.个人支付))
                    SetApply(apply, EnumTicketApplyState.处理中, EnumHandleType.需支付);
                else
                    SetApply(apply, EnumTicketApplyState.处理中, EnumHandleType.处理中);
            }
            Refresh(order);
            return true;
        }
    }

    static void Decide(ApprovalRecord record, bool pass)
    {
        record.Detail.State = pass ? EnumApprovalOrderState.已通过 : EnumApprovalOrderState.已拒绝;
        foreach (var level in record.Detail.ResultList)
        {
            level.IsPass = pass;
            level.UserInfoList.ForEach(u => (u.IsAction, u.IsPass, u.ActionTime) = (true, pass, record.CreateTime.AddHours(1)));
        }
    }
    #endregion

    #region seed orders
    void SeedOrders()
    {
        foreach (var seed in Data.Orders)
        {
            var booker = UserByName(seed.Booker) ?? throw new InvalidDataException($"order {seed.OrderNo}: booker {seed.Booker}");
            var created = new DateTimeOffset(Today.AddDays(-seed.CreateDaysAgo).ToDateTime(new TimeOnly(9, 30)));
            var request = SeedRequest(seed, booker);
            var (order, message) = Book(booker, request, seed.Id, seed.OrderNo, created);
            if (order == null)
                throw new InvalidDataException($"order {seed.OrderNo}: {message}");
            if (seed.State == "ticketed")
                IssueTickets(order.Id);
            if (seed.Exchange is { } change)
            {
                var first = order.FlightTickets.Where(t => t.State == EnumOrderFlightTicketState.已出票).GroupBy(t => t.Key).Last().ToList();
                var (apply, error) = CreateExchange(booker, new DtoCreateTicketExchangeApplyReq
                {
                    OrderId = order.Id, FlightTicketKeys = first.Select(t => t.Id).ToList(), Reason = change.Reason,
                    ApplyNumber = new DtoCreateTicketExchangeApplyReqApplyNumber { RouteKey = RouteKey(change.Flight, Today.AddDays(change.Day)), FareBasisCode = change.Cabin, NeedApprove = false, UserCode = booker.UserName, UserName = booker.Name }
                }, created.AddHours(2));
                if (apply == null)
                    throw new InvalidDataException($"order {seed.OrderNo}: {error}");
            }
        }
    }

    DtoBookOrderRequest SeedRequest(SeedOrder seed, SeedUser booker)
    {
        var org = MainOrganization(booker);
        var request = new DtoBookOrderRequest
        {
            BookClientNumber = new DtoBookOrderRequest.DtoBookClientNumber
            {
                ClientId = Company.Id, OwnerId = booker.Id, OwnerCode = booker.UserName, OwnerName = booker.Name, NeedApprove = seed.TravelMode == EnumTravelMode.因公,
                ApprovalId = seed.ApprovalTripId, ApprovalNo = Data.BusinessTrips.FirstOrDefault(t => t.Id == seed.ApprovalTripId)?.Number,
                Policy = new DtoPolicyInformation { UserOrganizationId = org.Id }
            },
            BookInformation = new DtoBookOrderRequest.DtoBookInformation { OperatorId = booker.Id, TravelMode = seed.TravelMode, IsOnlyIndividualPay = seed.TravelMode == EnumTravelMode.因私, Level = EnumOrderLevel.自助预订, Channel = EnumOrderChannel.安卓 },
            Contact = new DtoBookOrderRequest.DtoContact { Name = booker.Name, Mobile = booker.Phone, Email = booker.Email }
        };
        var rph = 0;
        foreach (var name in seed.Passengers)
        {
            var user = UserByName(name)!;
            var doc = Data.Credentials.Where(c => c.Key == user.Id).OrderBy(c => c.IdType).First();
            var userOrg = MainOrganization(user);
            request.Passengers.Add(new DtoBookOrderRequest.DtoPassenger
            {
                Rph = ++rph, IDType = doc.IdType, IDNumber = doc.IdNo, Gender = doc.Gender, Mobile = doc.Phone, Email = user.Email,
                Identity = new Shares.Dtos.DM.Extend.PassengerIdentity { Surname = doc.Surname, GivenName = doc.GivenName, BirthDate = doc.BirthDate, Nationality = doc.HolderNationality, IssuingCountry = doc.IssueCountry, ExpireDate = doc.ExpireDate },
                Travel = seed.TravelMode != EnumTravelMode.因公 ? null! : new DtoBookOrderRequest.DtoPassenger.DtoTravel
                {
                    UserId = user.Id, CompanyId = userOrg.CompanyId, DepartmentId = userOrg.DepartmentId, SettlementId = userOrg.SettlementEntityId, CostCenterId = userOrg.CostCenterId,
                    Extended = new DtoBookOrderRequest.DtoPassenger.DtoTravel.DtoTravelExtend
                    {
                        UserOrganizationId = userOrg.Id, StaffNumber = user.UserName, CompanyCode = userOrg.CompanyCode, CompanyName = userOrg.CompanyName, DepartmentCode = userOrg.DepartmentCode,
                        DepartmentName = userOrg.DepartmentName, SettlementCode = userOrg.SettlementEntityCode, SettlementName = userOrg.SettlementEntityName,
                        CostCenterCode = userOrg.CostCenterCode, CostCenterName = userOrg.CostCenterName
                    }
                }
            });
        }
        foreach (var leg in seed.Legs)
            request.Fares.Add(new DtoBookOrderRequest.DtoFare { RouteKey = RouteKey(leg.Flight, Today.AddDays(leg.Day)), FareBasisCode = leg.Cabin, PassengerRphs = request.Passengers.Select(p => p.Rph).ToList() });
        return request;
    }
    #endregion
}
