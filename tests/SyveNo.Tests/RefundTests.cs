/*
 * Walks the refund flow on a seeded ticketed order. It covers the offline-refund prompt and
 * choosing tickets of only one itinerary. It ends on the confirmation page, which lists the order,
 * the trip type and the chosen tickets.
 */
using Bunit;
using Shares.Enums;
using Xunit;
using static SyveNo.Tests.FlightSteps;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class RefundTests(AppHarness app)
{
    [Fact]
    public async Task Refunding_keeps_to_one_itinerary_and_the_refund_page_shows_the_order_and_tickets_and_asks_to_confirm()
    {
        var order = app.Store.VisibleOrder(app.Store.UserByName("zhangwei")!, Guid.Parse("5f000000-0000-4000-8000-000000000502"))!;
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OrderTestBookings.OpenDetails(ctx, cut, order.Id);
        cut.WaitForText("线下退票");
        ButtonOf(cut, "线下退票").Click();
        cut.WaitForText("暂不支持线上退票");
        ButtonOf(cut, "取消").Click();
        cut.WaitForText("选择退票行程");

        // Tickets 0 and 2 belong to different itineraries and are refused together. Picking ticket
        // 1 then lets Next through.
        ClickAt(cut, ".oneTicket", 0);
        ClickAt(cut, ".oneTicket", 2);
        cut.WaitForText("相同行程方可一起退票");
        ClickAt(cut, ".oneTicket", 1);
        ButtonOf(cut, "下一步").Click();
        cut.WaitForText("退票申请确认");
        var outbound = order.FlightTickets.Where(t => t.State == EnumOrderFlightTicketState.已出票).Take(2).ToList();
        Assert.Contains("订单号：SY2400000002", cut.Markup);
        Assert.Contains("类型：因公", cut.Markup);
        Assert.Contains("3U8706", cut.Markup);
        Assert.All(outbound, t => Assert.Contains(t.TicketNo!, cut.Markup));
        Assert.DoesNotContain("3U8705", cut.Markup);

        ButtonOf(cut, "确认退票").Click();
        cut.WaitForText("确认退票申请");
    }
}
