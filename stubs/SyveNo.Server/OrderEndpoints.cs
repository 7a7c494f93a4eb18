// Replacement for the travel back end (not the product's server): the Order paths of both clients — travellers and
// their documents, travel policy, approvals, signs, booking, my orders, details, cancelling, payment state, ticket
// applications and exchange. All need the bearer token.
using Commom;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
using Shares.Models;
using static SyveNo.Server.ServerApp;

namespace SyveNo.Server;

public static class OrderEndpoints
{
    public static void Map(IEndpointRouteBuilder signedIn)
    {
        #region travellers, policy
        signedIn.MapGet("/Order/User/GetUserList", (ServerStore store, int? pageNum, int? pageSize, string? searchKey) =>
        {
            var users = store.Data.Users.Where(u => u.IsJob && ServerStore.Matches(searchKey, u.Name, u.UserName, u.Phone)).ToList();
            return Ok(new DtoPageList<DtoOrderUser>
            {
                Total = users.Count,
                List = ConfigEndpoints.Page(users, pageNum, pageSize).Select(u => new DtoOrderUser
                {
                    Id = u.Id, Name = u.Name, UserName = u.UserName, Phone = u.Phone, OrganizationList = store.OrderOrganizations(u), UserControl = u.UserControl
                }).ToList()
            });
        });
        signedIn.MapGet("/Order/User/GetUserCredentialsList", (ServerStore store, HttpContext http, int? pageNum, int? pageSize, string? searchKey, string? travelMode, string? key, string? id) =>
        {
            var (traveller, credentialId) = (ToGuid(key), ToGuid(id));
            var me = http.Me();
            List<SeedCredential> list;
            lock (store.Gate)
                list = store.VisibleCredentials(me.Id)
                    .Where(c => credentialId != null ? c.Id == credentialId : traveller != null ? c.Key == traveller : c.OwnerId == me.Id)
                    .Where(c => ServerStore.Matches(searchKey, ServerStore.CredentialName(c), c.IdNo, c.Phone, store.User(c.Key ?? Guid.Empty)?.UserName)).ToList();
            return Ok(new DtoPageList<DtoOrderUserCredential> { Total = list.Count, List = ConfigEndpoints.Page(list, pageNum, pageSize).Select(store.ToDtoCredential<DtoOrderUserCredential>).ToList() });
        });
        signedIn.MapGet("/Order/FlightStandard/GetDomesticFlightStandard", (ServerStore store, string? userOrganizationId) =>
            store.Data.FlightStandards.FirstOrDefault(s => s.OrganizationId == ToGuid(userOrganizationId)) is { } standard
                ? Ok(new DtoDomesticFlightStandard { Config = standard.Config })
                : Fail<DtoDomesticFlightStandard>("未找到该组织的国内机票差旅标准"));
        #endregion

        #region approvals
        signedIn.MapPost("/Order/Approval/GetBusinessTripList", (ServerStore store, HttpContext http, DtoApprovalsReq req) =>
        {
            var me = http.Me();
            var trips = store.Data.BusinessTrips.Select(store.ToDtoApproval)
                .Where(a => a.CreateUserId == me.Id || a.UserList.Any(u => u.UserId == me.Id))
                .Where(a => Enum.TryParse<EnumApprovalState>(a.State, out var state) && state == req.State && ServerStore.Matches(req.Number, a.Number) && ServerStore.Matches(req.Title, a.Title)
                    && ServerStore.Matches(req.SearchKey, a.Number, a.Title, a.Matter)
                    && (req.TripUserId == null || a.UserList.Any(u => u.UserId == req.TripUserId))
                    && (req.StartTime == null || a.EndTime >= req.StartTime) && (req.EndTime == null || a.StartTime <= req.EndTime)
                    && (req.IsOverdue == null || (a.EndTime < store.Today) == req.IsOverdue)
                    && (req.StartCreateTime == null || a.CreateTime >= req.StartCreateTime) && (req.EndCreateTime == null || a.CreateTime <= req.EndCreateTime))
                .OrderByDescending(a => a.CreateTime).ToList();
            return Ok(new DtoPageList<DtoApproval> { Total = trips.Count, List = ConfigEndpoints.Page(trips, req.PageNum, req.PageSize).ToList() });
        });
        signedIn.MapGet("/Order/Approval/GetBusinessTrip", (ServerStore store, HttpContext http, string? approvalId) =>
            store.Data.BusinessTrips.FirstOrDefault(t => t.Id == ToGuid(approvalId)) is { } trip
            && store.ToDtoApproval(trip) is var dto && (dto.CreateUserId == http.Me().Id || dto.UserList.Any(u => u.UserId == http.Me().Id))
                ? Ok(dto) : Fail<DtoApproval>("未找到该出差申请"));
        signedIn.MapGet("/Order/Approval/GetPendingApprovalCount", (ServerStore store, HttpContext http, int? type) =>
        {
            lock (store.Gate)
                return Ok(store.Approvals.Count(r => r.CreatorId == http.Me().Id && r.Detail.State == EnumApprovalOrderState.待审批 && (type == null || (int)r.Detail.Type == type)));
        });
        signedIn.MapGet("/Order/Approval/GetApproverRule", (ServerStore store, int type, string? userOrganizationId) =>
            ToGuid(userOrganizationId) is Guid org && store.Data.Organizations.Any(o => o.Id == org)
                ? Ok(store.ApproverRule((EnumApprovalOrderType)type, org)) : Fail<GetApproverRuleRes>("未找到该组织"));
        signedIn.MapPost("/Order/Approval/CreateApprovalOrder", (ServerStore store, HttpContext http, DtoCreateApprovalOrder req) =>
        {
            var (id, message) = store.CreateApproval(http.Me(), req);
            return id == null ? Fail<Guid>(message) : Ok(id.Value, message);
        });
        signedIn.MapGet("/Order/Approval/GetApprovalOrder", (ServerStore store, HttpContext http) =>
        {
            var q = http.Request.Query;
            var (id, key, applicationId) = (ToGuid(q["ApprovalOrderId"]), ToGuid(q["Key"]), ToGuid(q["ApplicationId"]));
            if (id == null && key == null && applicationId == null)
                return Fail<DtoApprovalOrderDetailRes>("请指定审批单");
            lock (store.Gate)
                return store.VisibleApprovals(http.Me())
                    .Where(r => (id == null || r.Detail.Id == id) && (key == null || r.Key == key) && (applicationId == null || r.ApplicationIds.Contains(applicationId.Value)))
                    .OrderByDescending(r => r.CreateTime).FirstOrDefault() is { } record
                    ? Ok(Snapshot(record.Detail)) : Fail<DtoApprovalOrderDetailRes>("未查询到审批记录");
        });
        signedIn.MapPost("/Order/Approval/CancelApprovalOrder", (ServerStore store, HttpContext http, DtoCancelApprovalOrder req) =>
            store.CancelApproval(http.Me(), req.Id) is { } error ? Fail<bool>(error) : Ok(true, "取消成功"));
        #endregion

        #region signs, booking, orders
        signedIn.MapPost("/Order/Sign/BookOrderSign", (ServerStore store, HttpContext http, DtoBookOrderRequest req) => Ok(store.BusinessSign(http.Me().Id, req)));
        signedIn.MapPost("/Order/Sign/CreateTicketExchangeApplySign", (ServerStore store, HttpContext http, DtoCreateTicketExchangeApplyReq req) => Ok(store.BusinessSign(http.Me().Id, req)));
        signedIn.MapPost("/Order/BookOrder", (ServerStore store, HttpContext http, DtoBookOrderRequest req) =>
        {
            if (!store.CheckBusinessSign(http.Me().Id, req, http.Request.Headers["businesssign"]))
                return Fail<DtoBookOrderResponse>("预订签名无效或预订信息已被修改，请重新提交");
            var (order, message) = store.Book(http.Me(), req);
            return order == null ? Fail<DtoBookOrderResponse>(message) : Ok(new DtoBookOrderResponse { OrderId = order.Id, OrderNo = order.OrderNo, State = order.State }, message);
        });
        signedIn.MapPost("/Order/MyOrders", (ServerStore store, HttpContext http, DtoOrdersRequest req) =>
        {
            lock (store.Gate)
            {
                var orders = store.Orders.Where(o => store.CanSee(http.Me(), o) && Filter(o, req)).OrderByDescending(o => o.CreateTime).ToList();
                return Ok(new DtoListRes<DtoOneOrder> { Total = orders.Count, List = ConfigEndpoints.Page(orders, req.PageNum, req.PageSize).Select(ToOneOrder).ToList() });
            }
        });
        signedIn.MapGet("/Order/GetOrderDetail", (ServerStore store, HttpContext http, string? orderId) =>
        {
            lock (store.Gate)
                return ToGuid(orderId) is Guid id && store.VisibleOrder(http.Me(), id) is { } order ? Ok(Snapshot(order)) : Fail<DtoClientOrderDetail>("未找到该订单或无权查看");
        });
        signedIn.MapPost("/Order/CancelOrder", (ServerStore store, HttpContext http, DtoCancelOrderRequest req) =>
            store.CancelOrder(http.Me(), req.OrderId) is { } error ? Fail<string>(error) : Ok("订单已取消"));
        signedIn.MapPost("/Order/OrderCanPay", (ServerStore store, HttpContext http, DtoOrderCanPayRequest req) =>
            store.CanPay(http.Me(), req.OrderId, req.FlightTicketApplyId) is { } res ? Ok(res) : Fail<DtoOrderCanPayResponse>("未找到该订单或无权查看"));
        #endregion

        #region ticket applications, exchange
        signedIn.MapGet("/Order/FlightTicketApply/GetTicketApplyDetail", (ServerStore store, HttpContext http, string? id) =>
        {
            lock (store.Gate)
            {
                var applyId = ToGuid(id);
                var order = store.Orders.FirstOrDefault(o => store.CanSee(http.Me(), o) && o.FlightTicketApplies.Any(a => a.Id == applyId));
                return order == null ? Fail<DtoTicketApplyDetail>("未找到该申请") : Ok(Snapshot(ToApplyDetail(order, order.FlightTicketApplies.First(a => a.Id == applyId))));
            }
        });
        signedIn.MapPost("/Order/FlightTicketApply/TicketApplyCancel", (ServerStore store, HttpContext http, DtoCancelApplyReq req) =>
            store.CancelApply(http.Me(), req.OrderId, req.Id) is { } error ? Fail<DtoCancelApplyReq>(error) : Ok(req, "取消申请成功"));
        signedIn.MapPost("/Order/FlightExchangeSearch", (ServerStore store, HttpContext http, DtoOrderFlightExchangeSearchReq req) =>
        {
            var (routes, message) = store.ExchangeSearch(http.Me(), req);
            return routes == null ? Fail<DtoFlightExchangeRouteRes>(message) : Ok(new DtoFlightExchangeRouteRes { FlightExchangeRoutes = routes.WithLogos(http) });
        });
        signedIn.MapPost("/Order/FlightTicketApply/CreateTicketExchangeApply", (ServerStore store, HttpContext http, DtoCreateTicketExchangeApplyReq req) =>
        {
            if (!store.CheckBusinessSign(http.Me().Id, req, http.Request.Headers["businesssign"]))
                return Fail<DtoTicketApplyResponse>("改签签名无效或改签信息已被修改，请重新提交");
            var (apply, message) = store.CreateExchange(http.Me(), req);
            return apply == null ? Fail<DtoTicketApplyResponse>(message) : Ok(new DtoTicketApplyResponse { Id = apply.Id, OrderId = req.OrderId }, message);
        });
        #endregion
    }

    static bool Filter(DtoClientOrderDetail o, DtoOrdersRequest req)
    {
        var firstDeparture = o.FlightTrips.Count == 0 ? o.CreateTime : o.FlightTrips.Min(t => t.LocalDepartureTime);
        var date = DateOnly.FromDateTime((req.OrderDateType == EnumOrderDateType.相关日期 ? firstDeparture : o.CreateTime).DateTime);
        var active = o.FlightTickets.Where(t => t.State != EnumOrderFlightTicketState.已取消).ToList();
        return (req.OrderType == null || req.OrderType == EnumOrderType.机票)
            && (req.TravelMode == null || o.TravelMode == req.TravelMode)
            && (req.BeginDate == null || date >= DateOnly.FromDateTime(req.BeginDate.Value.DateTime))
            && (req.EndDate == null || date <= DateOnly.FromDateTime(req.EndDate.Value.DateTime))
            && (req.OrderStates == null || req.OrderStates.Count == 0 || req.OrderStates.Contains(o.State))
            && ServerStore.Matches(req.OrderNo, o.OrderNo)
            && (string.IsNullOrWhiteSpace(req.PassengerName) || o.Passengers.Any(p => ServerStore.Matches(req.PassengerName, p.Name)))
            && (string.IsNullOrWhiteSpace(req.TicketNo) || active.Any(t => ServerStore.Matches(req.TicketNo, t.TicketNo)))
            && (string.IsNullOrWhiteSpace(req.FlightNumber) || o.FlightTrips.Any(t => ServerStore.Matches(req.FlightNumber, t.FlightNumber)));
    }

    /// <summary>A list row: the trips of the issue application (the booked legs), flattened to text.</summary>
    static DtoOneOrder ToOneOrder(DtoClientOrderDetail o)
    {
        var issue = o.FlightTicketApplies.First(a => a.Type == EnumTicketApplyType.出票);
        var keys = o.FlightTickets.Where(t => issue.TicketIds.Contains(t.Id)).Select(t => t.Key).ToHashSet();
        var trips = o.FlightTrips.Where(t => keys.Contains(t.Key)).OrderBy(t => t.DepartureTime).ToList();
        return new DtoOneOrder
        {
            Id = o.Id, OrderNo = o.OrderNo, TotalAmount = o.TotalAmount, PaidInAmount = o.PaidInAmount, UnPaidInAmount = o.UnPaidInAmount, PaidState = o.PaidState,
            PaidStateName = o.PaidStateName, TypeName = EnumOrderType.机票.ToString(), flightTicketApplyTypeName = o.FlightTicketApplyTypeName,
            TravelModeName = o.TravelMode.ToString(), CreateTime = o.CreateTime, State = o.State, StateName = o.State.ToString(),
            ContactName = o.ContactExtended?.Name, ContactMobile = o.ContactExtended?.Mobile, PassengerNames = string.Join("、", o.Passengers.Select(p => p.Name)),
            FlightTrips = trips.Select(t => new DtoOneOrder.DtoOneOrderFlightTrip
            {
                FlightNumber = t.FlightNumber, DepartureCityName = t.Extended?.DepartureCityName, ArrivalCityName = t.Extended?.ArrivalCityName, LocalDepartureTime = t.LocalDepartureTime,
                DepartureDate = DateOnly.FromDateTime(t.DepartureTime), DepartureTime = TimeOnly.FromDateTime(t.DepartureTime), CabinCode = t.Extended?.ShowCabinCode, Type = t.Type
            }).ToList(),
            FlightNumbers = string.Join("/", trips.Select(t => t.FlightNumber)),
            DepartureTime = trips.FirstOrDefault()?.DepartureTime.ToString("yyyy-MM-dd HH:mm") ?? "",
            Routes = string.Join("，", trips.Select(t => $"{t.Extended?.DepartureCityName}-{t.Extended?.ArrivalCityName}")),
            CabinCodes = string.Join("/", trips.Select(t => t.Extended?.ShowCabinCode)),
            RouteTypeName = o.Type.ToString()
        };
    }

    static DtoTicketApplyDetail ToApplyDetail(DtoClientOrderDetail o, DtoFlightTicketApply a)
    {
        var tickets = o.FlightTickets.Where(t => a.TicketIds.Contains(t.Id)).ToList();
        var keys = tickets.Select(t => t.Key).ToHashSet();
        var passengerIds = tickets.Select(t => t.PassengerId).ToHashSet();
        return new DtoTicketApplyDetail
        {
            Id = a.Id, ApplyNo = a.ApplyNo, OrderNo = o.OrderNo, OrderId = o.Id, Amount = a.Amount, PaidAmount = a.PaidAmount, UnpaidAmount = a.UnPaidAmount,
            Payable = a.HandleType == EnumHandleType.需支付, HandleType = a.HandleType, IsVoluntary = a.Extended?.IsVoluntary, Keys = a.TicketIds.ToList(),
            Type = a.Type, TypeName = a.Type.ToString(), State = a.State, StateName = a.State.ToString(), PaidState = a.PaidState, PaidStateName = a.PaidState.ToString(),
            OwnerId = o.OwnerId, OwnerName = a.Extended?.OwnerName, ApplyTime = a.ApplyTime, ProcessedTime = a.State is EnumTicketApplyState.已完成 or EnumTicketApplyState.已取消 ? a.ApplyTime : null,
            ApproveType = a.Extended?.ApproveType, Message = a.Extended?.Message, Reason = a.Extended?.Reason, Attachments = [],
            Passengers = o.Passengers.Where(p => passengerIds.Contains(p.Id)).ToList(), FlightTickets = tickets,
            FlightTrips = o.FlightTrips.Where(t => keys.Contains(t.Key)).ToList(), Fees = o.Fees.Where(f => a.TicketIds.Contains(f.Key)).ToList()
        };
    }
}
