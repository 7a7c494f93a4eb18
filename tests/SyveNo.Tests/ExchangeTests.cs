/*
 * Tests changing an issued flight ticket to another flight, both through the rendered app and
 * against the server store directly. The UI tests book and issue an order in the shared store and
 * sign in to a fresh app. They then walk the exchange sheet, the date page, the flight list and
 * the confirm page through OpenSheet and ChangeTo, and finally check the order's applications,
 * trips and travel records and the page shown. One test calls ExchangeSearch and CreateExchange
 * without pages to check each refusal. RoundTrip is only read, so its count of two applications
 * stays the same for every test.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Server;
using Xunit;
using static SyveNo.Tests.FlightSteps;

namespace SyveNo.Tests;

/// <summary>
/// Tests in this collection share one AppHarness and its store, and xUnit runs members of a
/// collection one at a time, so orders booked here stay visible to later tests.
/// </summary>
[Collection(nameof(AppCollection))]
public class ExchangeTests(AppHarness app)
{
    /// <summary>SY2400000002: a ticketed round trip of 张伟 and 李娜 (only looked at here, never changed).</summary>
    static readonly Guid RoundTrip = Guid.Parse("5f000000-0000-4000-8000-000000000502");

    /// <summary>
    /// Booking 26 days ahead and changing to day 27 keeps this order apart from the other tests'
    /// bookings on days 24 to 29.
    /// </summary>
    [Fact]
    public async Task A_ticketed_trip_is_changed_to_a_flight_of_another_day_and_the_details_show_the_change_application()
    {
        var order = OrderTestBookings.Book(app.Store, EnumTravelMode.因公, "CA1831", 26, "B");
        // The change flow starts from issued tickets, so a failed issue stops the test here rather
        // than on a later wait.
        Assert.True(app.Store.IssueTickets(order.Id));
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        var day = app.Store.Today.AddDays(27);
        ChangeTo(ctx, cut, order.Id, day, "M");
        ButtonOf(cut, "确认改期").Click();
        cut.WaitForText("确认改签申请");
        ButtonOf(cut, "确定").Click();

        // A freshly issued order already holds one application, so the change is the second; the
        // wait allows the submit to finish asynchronously.
        cut.WaitForAssertion(() => Assert.Equal(2, order.FlightTicketApplies.Count), TimeSpan.FromSeconds(10));
        var change = order.FlightTicketApplies[1];
        // The reason is the one ChangeTo picks on the date page, and a new change waits for
        // approval.
        Assert.Equal(("会议时间调整", EnumTicketApplyState.待审批), (change.Extended.Reason, change.State));
        // The new trip is added to the order's trips with the day requested, not merely stored on
        // the application.
        Assert.Contains(order.FlightTrips, t => t.FlightNumber == "MU5138" && DateOnly.FromDateTime(t.DepartureTime) == day);
        cut.WaitForText(change.ApplyNo);
        // After submitting, the app returns to the order's details, where the application number
        // appears.
        Assert.Contains($"/order-flight-details/{order.Id}", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task A_change_the_server_refuses_is_named_and_no_application_is_added()
    {
        var order = OrderTestBookings.Book(app.Store, EnumTravelMode.因公, "CA1831", 28, "B");
        Assert.True(app.Store.IssueTickets(order.Id));
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        var day = app.Store.Today.AddDays(29);
        // The UI stops on the confirm page before the competing application exists, so its own
        // submit is the one the server turns away.
        ChangeTo(ctx, cut, order.Id, day, "M");
        // Meanwhile the same ticket's change is applied for elsewhere.
        var (other, message) = app.Store.CreateExchange(app.Store.UserByName("zhangwei")!, new DtoCreateTicketExchangeApplyReq
        {
            OrderId = order.Id, FlightTicketKeys = [order.FlightTickets[0].Id], Reason = "行程变更",
            ApplyNumber = new() { RouteKey = ServerStore.RouteKey("MU5138", day), FareBasisCode = "M" }
        });
        // The store's message is passed in so that a failed creation shows why.
        Assert.True(other != null, message);
        ButtonOf(cut, "确认改期").Click();
        cut.WaitForText("确认改签申请");
        ButtonOf(cut, "确定").Click();
        cut.WaitForText("所选机票已有处理中的改签申请");
        // Two means the original application plus the competing one; the refused submit added
        // nothing.
        Assert.Equal(2, order.FlightTicketApplies.Count);
    }

    [Fact]
    public async Task Trips_of_two_itineraries_are_refused_and_the_date_page_asks_for_a_reason_and_a_day_from_today()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenSheet(ctx, cut, RoundTrip);
        // Indices 0 and 2 belong to different itineraries of the round trip, so the second tap is
        // refused with the message below.
        ClickAt(cut, ".oneTicket", 0);
        ClickAt(cut, ".oneTicket", 2);
        cut.WaitForText("相同行程方可一起改签");
        ClickAt(cut, ".oneTicket", 1);
        ButtonOf(cut, "下一步").Click();
        cut.WaitForText("选择改期日期和原因");
        // Two checked tickets after tapping 0, 2 and 1 shows the refused ticket 2 was never kept;
        // 0 and 1 are the same itinerary for both travellers.
        Assert.Equal(2, FlightSteps.State(ctx).ExchangeRq.CheckedTickets.Count);
        Assert.Equal("3U8706", FlightSteps.State(ctx).ExchangeRq.FlightNO);

        // No reason has been chosen yet, so the search stops with its message before any date
        // check.
        ButtonOf(cut, "查询改期航班").Click();
        cut.WaitForText("请先选择改期原因");
        ClickText(cut, ".touchBox", "请选择改期原因");
        ClickText(cut, ".SFormBottomSelectOption", "行程变更");
        // The picker offers no day before today; a date kept in the state from an earlier day is what this check stops.
        FlightSteps.State(ctx).ExchangeRq.ExchangeDepartureDate = app.Store.Today.AddDays(-1);
        ButtonOf(cut, "查询改期航班").Click();
        cut.WaitForText("无效的改期日期");
        // The bad date keeps the app on the date page instead of moving to the exchange flight
        // list.
        Assert.DoesNotContain("/exchange-flight-list/", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void The_server_changes_only_one_itinerary_to_the_same_cities_on_a_valid_day_with_a_reason()
    {
        var store = app.Store;
        var me = store.UserByName("zhangwei")!;
        var order = store.VisibleOrder(me, RoundTrip)!;
        // Only issued tickets take part; other states are ignored for the change.
        var issued = order.FlightTickets.Where(t => t.State == EnumOrderFlightTicketState.已出票).ToList();
        // Tickets with the same Key as the first issued one form the outbound itinerary, one per
        // traveller.
        var outbound = issued.Where(t => t.Key == issued[0].Key).Select(t => t.Id).ToList();
        var day = store.Today.AddDays(9);

        var search = new DtoOrderFlightExchangeSearchReq { OrderId = order.Id, DepartureDate = store.Today.AddDays(-1), Tickets = outbound.Select(id => new DtoOrderFlightExchangeSearchReqTicket { Id = id }).ToList() };
        Assert.Equal("无效的改期日期", store.ExchangeSearch(me, search).Message);
        search.DepartureDate = day;
        var (routes, _) = store.ExchangeSearch(me, search);
        // Every route offered for the new day joins the same two cities as the outbound itinerary.
        Assert.All(routes!, r => Assert.Equal(("440300", "510100"), (r.DepartureCityId, r.ArrivalCityId)));

        // Builds a change request for those tickets to the given flight on the valid day, with
        // fare basis Y and a default reason.
        DtoCreateTicketExchangeApplyReq Change(List<Guid> tickets, string flight, string reason = "行程变更") => new()
        {
            OrderId = order.Id, FlightTicketKeys = tickets, Reason = reason,
            ApplyNumber = new() { RouteKey = ServerStore.RouteKey(flight, day), FareBasisCode = "Y" }
        };
        // A reason of only whitespace counts as no reason.
        Assert.Equal("请先选择改期原因", store.CreateExchange(me, Change(outbound, "3U8706", " ")).Message);
        // Tickets of both itineraries together are refused even on a valid flight.
        Assert.Equal("相同行程方可一起改签", store.CreateExchange(me, Change(issued.Select(t => t.Id).ToList(), "3U8706")).Message);
        // CA1831 on that day joins other cities than the outbound itinerary, so the change is
        // refused.
        Assert.Equal("改签须为相同出发和到达城市的航班", store.CreateExchange(me, Change(outbound, "CA1831")).Message);
        // None of the three refusals added an application to the round trip, which still holds its
        // two.
        Assert.Equal(2, order.FlightTicketApplies.Count);
    }

    [Fact]
    public async Task An_over_policy_fare_needs_its_reason_and_the_reason_typed_for_other_reaches_the_application()
    {
        // Booked in cabin M and changed below to Y, a fare the traveller's policy marks as over
        // policy.
        var order = OrderTestBookings.Book(app.Store, EnumTravelMode.因公, "CA1831", 24, "M");
        Assert.True(app.Store.IssueTickets(order.Id));
        // The traveller's organization, as a booking through the app records it: the date page fetches its travel policy.
        order.Travels[0].Extended!.UserOrganizationId = app.Store.MainOrganization(app.Store.UserByName("zhangwei")!).Id;
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        // ChangeTo accepts the over-policy reminder for cabin Y before the confirm page.
        ChangeTo(ctx, cut, order.Id, app.Store.Today.AddDays(25), "Y");
        cut.WaitForText("超标原因");
        ButtonOf(cut, "确认改期").Click();
        // Confirming without the over-policy reason is stopped on the page.
        cut.WaitForText("请先选择超标原因");
        ClickText(cut, ".touchBox", "请选择超标原因");
        ClickText(cut, ".SFormBottomSelectOption", "其他");
        // Choosing the other-reason option shows a free-text input, whose text becomes the reason.
        cut.WaitForElement("input[placeholder='预订超标产品的原因']").Change("客户临时改约");
        ButtonOf(cut, "确认改期").Click();
        cut.WaitForText("确认改签申请");
        ButtonOf(cut, "确定").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, order.FlightTicketApplies.Count), TimeSpan.FromSeconds(10));
        // The newest ticket is the one the change added, and its travel record carries the typed
        // reason.
        var travel = order.Travels.Single(t => t.Key == order.FlightTickets.Last().Id);
        Assert.Equal("客户临时改约", travel.Extended!.ViolationReason);
    }

    /// <summary>From the order's details through the exchange sheet (its first ticket), the date page and the list to the
    /// confirm page of MU5138's fare of that cabin on that day (an over-policy fare is taken on after its reminder).</summary>
    static void ChangeTo(BunitContext ctx, IRenderedComponent<Routes> cut, Guid orderId, DateOnly day, string cabin)
    {
        // The order's first ticket is taken, so the change covers only that traveller's itinerary.
        OpenSheet(ctx, cut, orderId);
        ClickAt(cut, ".oneTicket", 0);
        ButtonOf(cut, "下一步").Click();
        cut.WaitForText("选择改期日期和原因");
        // The box with this inline min-width opens the date picker; the list page uses the same
        // selector for its date dialog.
        cut.Find("div[style*='min-width:140px']").Click();
        // The picker's input takes the day as yyyy-MM-dd.
        cut.WaitForElement("input.m-date-picker__input").Change(day.ToString("yyyy-MM-dd"));
        ButtonOf(cut, "确定").Click();
        ClickText(cut, ".touchBox", "请选择改期原因");
        ClickText(cut, ".SFormBottomSelectOption", "会议时间调整");
        ButtonOf(cut, "查询改期航班").Click();
        cut.WaitForText("MU5138");
        ChooseFare(cut, "MU5138", cabin);
        // In these tests cabin Y is over policy, so only then does the reminder appear and need
        // accepting.
        if (cabin == "Y")
        {
            cut.WaitForText("超标可预订提醒");
            ButtonOf(cut, "继续预订").Click();
        }
        cut.WaitForText("改期确认");
    }

    /// <summary>The order's details, reached from the order list, and the exchange button's sheet of its tickets.</summary>
    static void OpenSheet(BunitContext ctx, IRenderedComponent<Routes> cut, Guid orderId)
    {
        OrderTestBookings.OpenDetails(ctx, cut, orderId);
        // Waiting for a text of the loaded details page makes sure the exchange button clicked
        // next belongs to it.
        cut.WaitForText("线下退票");
        ButtonOf(cut, "改签").Click();
        cut.WaitForText("选择改签行程");
    }
}
