/*
 * Checks the flight order pages and the server store's rules behind them. The UI tests book fresh
 * orders through OrderTestBookings, which calls the store as the booking page would. They then
 * sign in, open the list or details by the in-app route and act. The final test calls the store
 * directly. CancelOrder and CancelApply return null on success and a reason string when they
 * refuse.
 */
using Bunit;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Server;
using Xunit;
using static SyveNo.Tests.OrderTestBookings;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class OrderTests(AppHarness app)
{
    [Fact]
    public async Task The_order_list_shows_the_users_orders_and_the_filter_narrows_it_until_reset()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenOrders(ctx, cut);
        // Both seeded orders of the default user are listed before filtering.
        cut.WaitForText("MU5105");
        cut.WaitForText("CA1831");

        // The last header button opens the filter sheet.
        cut.FindAll("header button").Last().Click();
        cut.WaitForElement("input[placeholder='订单号']").Change("SY2400000004");
        ButtonOf(cut, "确定").Click();
        // Filtering by one order number keeps its flight and drops the other. The check is retried
        // for up to 10 seconds while the list reloads.
        cut.WaitForAssertion(() => Assert.True(cut.Markup.Contains("MU5105") && !cut.Markup.Contains("CA1831")), TimeSpan.FromSeconds(10));

        cut.FindAll("header button").Last().Click();
        ButtonOf(cut, "重置").Click();
        cut.WaitForText("CA1831");
    }

    [Fact]
    public async Task The_details_show_the_booking_and_cancelling_asks_first_then_shows_the_order_cancelled()
    {
        // A private booking of its own on day 21 in cabin Y, so cancelling it leaves the seeded
        // orders alone.
        var order = Book(app.Store, EnumTravelMode.因私, "CZ3100", 21, "Y");
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(order.OrderNo);
        Assert.Contains("CZ3100", cut.Markup);
        // The 18-character ID number is shown as its first 3 and last 4 characters with 11
        // asterisks between.
        Assert.Contains("110***********1231", cut.Markup);
        Assert.Contains("因私", cut.Markup);

        ButtonOf(cut, "取消订单").Click();
        cut.WaitForText("您是否确认取消订单？");
        // The question alone must not cancel. The check reads the object Book returned, so it
        // relies on the store changing that same instance.
        Assert.Equal(EnumOrderState.已订座, order.State);
        ButtonOf(cut, "确定").Click();
        cut.WaitForText("订单已取消");
        Assert.Equal(EnumOrderState.已取消, order.State);
        cut.WaitForText("已取消");
    }

    [Fact]
    public async Task An_application_card_opens_its_details_and_cancels_the_application()
    {
        // Without approval, the change goes straight to waiting for payment.
        var (order, change) = Changed(app.Store, needApprove: false);
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(change.ApplyNo);

        cut.Find(".flightTripSampleCard").Click();
        cut.WaitForText("会议时间调整");
        ButtonOf(cut, "取消改签申请").Click();
        cut.WaitForText("取消申请成功");
        Assert.Equal(EnumTicketApplyState.已取消, change.State);
        cut.WaitForText("改签已取消");
    }

    [Fact]
    public async Task The_details_of_an_order_being_ticketed_refresh_on_their_timer_until_it_is_ticketed()
    {
        // Booked but not yet ticketed, so the details show the awaiting-ticketing message and keep
        // refreshing.
        var order = Book(app.Store, EnumTravelMode.因公, "CA1831", 25, "B");
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText("请关注后续出票结果");
        // A refresh that fails once leaves the timer running.
        lock (app.Store.Gate) app.Store.Orders.Remove(order);
        await Task.Delay(TimeSpan.FromSeconds(6));
        lock (app.Store.Gate) app.Store.Orders.Add(order);
        // After ticketing, the ticket number appears without any action from the test, so the
        // timer is still refreshing after the failed window.
        Assert.True(app.Store.IssueTickets(order.Id));
        cut.WaitForText(order.FlightTickets[0].TicketNo!);
        Assert.DoesNotContain("请关注后续出票结果", cut.Markup);
    }

    [Fact]
    public void The_server_cancels_only_while_the_state_allows_and_shows_only_the_users_own_orders()
    {
        var store = app.Store;
        var (me, lina) = (store.UserByName("zhangwei")!, store.UserByName("lina")!);
        var unpaid = Book(store, EnumTravelMode.因私, "CZ3100", 22, "Y");
        var (ticketed, change) = Changed(store, needApprove: false);

        // The second user sees nothing of the default user's order and is refused when cancelling
        // it.
        Assert.Null(store.VisibleOrder(lina, unpaid.Id));
        Assert.Equal("未找到该订单或无权操作", store.CancelOrder(lina, unpaid.Id));
        Assert.Equal("订单已出票，不能取消", store.CancelOrder(me, ticketed.Id));
        // Index 0 is the booking's own application, finished when the order was ticketed.
        Assert.Equal("申请已完成，不能取消", store.CancelApply(me, ticketed.Id, ticketed.FlightTicketApplies[0].Id));
        Assert.True(store.MarkPaidForTest(ticketed.Id, change.Id));
        // Once paid, the change application can no longer be cancelled, so a non-null reason comes
        // back.
        Assert.NotNull(store.CancelApply(me, ticketed.Id, change.Id));

        Assert.Null(store.CancelOrder(me, unpaid.Id));
        Assert.Equal(EnumOrderState.已取消, unpaid.State);
        Assert.Equal(EnumOrderState.已出票, ticketed.State);
        // A second cancel is refused with the cancelled state's own message.
        Assert.Equal("订单已取消，不能取消", store.CancelOrder(me, unpaid.Id));
    }
}

/// <summary>The tests' own orders, booked in the store as the booking page books them, so the seeded ones stay as they are.</summary>
static class OrderTestBookings
{
    /// <summary>
    /// Builds the request the booking page sends: one passenger tied to the default user, contact
    /// details from the user's profile and the main organization's policy. It adds a single fare on
    /// the flight's route for Today plus day in the given cabin. Private trips are marked as paid
    /// only by the individual.
    /// </summary>
    public static DtoClientOrderDetail Book(ServerStore store, EnumTravelMode mode, string flight, int day, string cabin, bool needApprove = false)
    {
        var me = store.UserByName("zhangwei")!;
        var (order, message) = store.Book(me, new DtoBookOrderRequest
        {
            BookClientNumber = new() { NeedApprove = needApprove, Policy = new DtoPolicyInformation { UserOrganizationId = store.MainOrganization(me).Id } },
            BookInformation = new() { TravelMode = mode, IsOnlyIndividualPay = mode == EnumTravelMode.因私 },
            Contact = new() { Name = me.Name, Mobile = me.Phone },
            Passengers = [new() { Rph = 1, Identity = new() { Surname = "张", GivenName = "伟" }, IDType = EnumIDType.身份证, IDNumber = "110105198806121231", Mobile = me.Phone, Travel = new() { UserId = me.Id } }],
            Fares = [new() { RouteKey = ServerStore.RouteKey(flight, store.Today.AddDays(day)), FareBasisCode = cabin }]
        });
        // A refused booking throws with the store's message instead of handing back null.
        return order ?? throw new InvalidOperationException(message);
    }

    /// <summary>A ticketed business order with a change application that waits for payment (or for approval).</summary>
    static int _day = 10;

    /// <summary>
    /// Each call takes the next day from the shared counter (11, 12, and so on) and books flight
    /// 3U8705 in cabin M. It issues the tickets, then asks to change every ticket onto ZH9416 the
    /// day after, in cabin Y.
    /// </summary>
    public static (DtoClientOrderDetail Order, DtoFlightTicketApply Change) Changed(ServerStore store, bool needApprove)
    {
        var day = Interlocked.Increment(ref _day); // a day of its own, so the seats last
        var order = Book(store, EnumTravelMode.因公, "3U8705", day, "M");
        // The change needs issued tickets, and the result of this call is not checked.
        store.IssueTickets(order.Id);
        var (change, message) = store.CreateExchange(store.UserByName("zhangwei")!, new DtoCreateTicketExchangeApplyReq
        {
            OrderId = order.Id, FlightTicketKeys = order.FlightTickets.Select(t => t.Id).ToList(), Reason = "会议时间调整",
            ApplyNumber = new() { RouteKey = ServerStore.RouteKey("ZH9416", store.Today.AddDays(day + 1)), FareBasisCode = "Y", NeedApprove = needApprove }
        });
        return (order, change ?? throw new InvalidOperationException(message));
    }

    /// <summary>The flight order list, reached as a person does: the home page lets only its own tabs through.</summary>
    public static void OpenOrders(BunitContext ctx, IRenderedComponent<Routes> cut)
    {
        ctx.Go("/order-entrance");
        cut.WaitForText("机票订单");
        ctx.Go("/order-flight/index");
        // The filter icon's name in the markup shows that the list page has rendered.
        cut.WaitForText("mdi-filter");
    }

    /// <summary>An order's details, reached through the flight order list.</summary>
    public static void OpenDetails(BunitContext ctx, IRenderedComponent<Routes> cut, Guid orderId)
    {
        OpenOrders(ctx, cut);
        // No wait here: callers wait for the text of the details they expect.
        ctx.Go($"/order-flight-details/{orderId}");
    }

    /// <summary>The last button with this text (a sheet's or dialog's, over the page's).</summary>
    public static AngleSharp.Dom.IElement ButtonOf(IRenderedComponent<Routes> cut, string text) =>
        cut.FindAll("button").Last(b => b.TextContent.Trim() == text);
}
