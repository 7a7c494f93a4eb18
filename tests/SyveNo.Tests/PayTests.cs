/*
 * Covers paying a change application: the details page's pay button and the billing page framed on
 * the service domain and fetched over HTTP. It also covers the return once the store marks the
 * application paid, the refusal when the order is gone, and the store's sign and ownership checks.
 */
using Bunit;
using Shares.Enums;
using SyveNo.Server;
using Xunit;
using static SyveNo.Tests.OrderTestBookings;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class PayTests(AppHarness app)
{
    [Fact]
    public async Task The_pay_page_shows_the_billing_page_and_returns_to_the_order_once_it_is_paid()
    {
        var (order, change) = Changed(app.Store, needApprove: false);
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(order.OrderNo);

        ButtonOf(cut, "去支付").Click();
        cut.WaitForText("选择待支付的申请");
        // Pressing pay with no application picked only prompts. Picking the change's card lets it
        // through.
        ButtonOf(cut, "去支付").Click();
        cut.WaitForText("请先选择待支付的申请");
        cut.FindAll(".oneTicket").Single(e => e.TextContent.Contains(change.ApplyNo)).Click();
        ButtonOf(cut, "去支付").Click();
        var frame = cut.WaitForElement("iframe").GetAttribute("src")!;
        // The frame carries the order, the application and the user's sign.
        Assert.StartsWith($"https://{AppHarness.ServiceDomain}/Pay?orderId={order.Id}&flightTicketApplyId={change.Id}&sign=", frame);
        // The handler accepts any certificate, so the https billing page can be fetched from the
        // harness server.
        using (var http = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true }))
        {
            var page = await http.GetStringAsync(frame);
            Assert.Contains(order.OrderNo, page);
            // The amount uses the "0.##" format, so 300 shows as ￥300 and 1280.50 as ￥1280.5.
            Assert.Contains($"￥{change.UnPaidAmount:0.##}", page);
            Assert.Contains("未支付", page);
        }
        // Loading the billing page does not pay.
        Assert.Equal(EnumPaidState.未支付, change.PaidState);

        // The pay page notices the paid state by itself, shows success and returns to the order's
        // details.
        Assert.True(app.Store.MarkPaidForTest(order.Id, change.Id));
        cut.WaitForText("支付已成功");
        cut.WaitForAssertion(() => Assert.EndsWith($"/order-flight-details/{order.Id}", ctx.Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri));
    }

    [Fact]
    public async Task An_order_that_no_longer_loads_is_not_paid_and_the_pay_page_returns_only_to_an_address_of_the_app()
    {
        var (order, _) = Changed(app.Store, needApprove: false);
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        var nav = ctx.Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>();
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText(order.OrderNo);
        // The order is taken out so the pay lookup fails. The finally block puts it back so the
        // shared store stays whole for later tests, even if an assertion throws.
        lock (app.Store.Gate) app.Store.Orders.Remove(order);
        try
        {
            ButtonOf(cut, "去支付").Click();
            cut.WaitForText("未找到该订单或无权查看");
            Assert.DoesNotContain("/pay/", nav.Uri);
        }
        finally
        {
            lock (app.Store.Gate) app.Store.Orders.Add(order);
        }

        // %2F%2Fexample.org%2Fpay decodes to //example.org/pay, an address outside the app. Going
        // back must still stay under the app's base address.
        ctx.Go($"/pay/{order.Id}?sign=x&returnUrl=%2F%2Fexample.org%2Fpay");
        cut.WaitForElement("iframe");
        cut.FindAll("header button").First(b => b.InnerHtml.Contains("mdi-chevron-left")).Click();
        Assert.StartsWith(nav.BaseUri, nav.Uri);
    }

    [Fact]
    public async Task An_order_whose_booking_waits_for_payment_has_no_application_the_pay_button_can_take()
    {
        // A private booking still waiting for payment has no application that the pay button
        // lists.
        var order = Book(app.Store, EnumTravelMode.因私, "CZ3100", 23, "Y");
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        OpenDetails(ctx, cut, order.Id);
        cut.WaitForText("等待您的支付");
        ButtonOf(cut, "去支付").Click();
        cut.WaitForText("未查询到可支付的申请");
        Assert.DoesNotContain("iframe", cut.Markup);
    }

    [Fact]
    public async Task The_billing_stand_in_checks_the_sign_and_the_pay_state_follows_the_order()
    {
        var store = app.Store;
        var me = store.UserByName("zhangwei")!;
        var (order, change) = Changed(store, needApprove: false);
        using var http = new HttpClient();
        var bad = await http.GetAsync($"{AppHarness.Api}Pay?orderId={order.Id}&flightTicketApplyId={change.Id}&sign=nosuchsign");
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, bad.StatusCode);
        // A valid sign for the second user gets 404 for the default user's order.
        var linaSign = store.NewTokenSign(new Session("t", store.UserByName("lina")!.Id));
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await http.GetAsync($"{AppHarness.Api}Pay?orderId={order.Id}&sign={linaSign}")).StatusCode);

        // The change needs payment and stays unpaid until it is marked.
        Assert.Equal((EnumHandleType.需支付, EnumPaidState.未支付), (store.CanPay(me, order.Id, change.Id)!.HandleType, store.CanPay(me, order.Id, change.Id)!.PaidState));
        Assert.Null(store.CanPay(store.UserByName("lina")!, order.Id, change.Id));
        Assert.False(store.MarkPaidForTest(order.Id, order.FlightTicketApplies[0].Id)); // the booking was paid when ticketed
        Assert.True(store.MarkPaidForTest(order.Id, change.Id));
        Assert.Equal(EnumPaidState.已支付, store.CanPay(me, order.Id, change.Id)!.PaidState);
        // After payment nothing is left owing, and the order's own paid state follows.
        Assert.Equal(0, store.CanPay(me, order.Id, change.Id)!.UnPaidInAmount);
        Assert.Equal(EnumPaidState.已支付, order.PaidState);
    }
}
