/*
 * Drives the routed app through bUnit against the shared AppHarness. Each test builds a fresh
 * context with NewApp and usually signs in with SignIn. It then moves with Go or clicks and waits
 * for rendered text or the current address. Framed mobile-site pages are fetched over HTTP, and
 * the cross-origin bridge is called through the recorded JS interop.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Shares.Enums;
using SyveNo.Components.Pages;
using Xunit;

namespace SyveNo.Tests;

/// <summary>
/// Every class in this collection gets the same AppHarness, so its store keeps what other tests
/// booked or changed, and xUnit runs these tests one after another.
/// </summary>
[Collection(nameof(AppCollection))]
public class HomeTests(AppHarness app)
{
    /// <summary>
    /// The address is absolute, so the checks use EndsWith to ignore the base.
    /// </summary>
    static string Uri(BunitContext ctx) => ctx.Services.GetRequiredService<NavigationManager>().Uri;

    [Fact]
    public async Task Home_shows_the_pending_badge_and_its_tiles_and_bottom_bar_navigate()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        var me = app.Store.UserByName("zhangwei")!;
        int pending;
        // The badge is counted live under the store's lock, because other tests may add approvals.
        // It counts the default user's own approvals that are in the 待审批 state.
        lock (app.Store.Gate)
            pending = app.Store.Approvals.Count(r => r.CreatorId == me.Id && r.Detail.State == EnumApprovalOrderState.待审批);
        // Without at least one pending approval, the badge check below would prove nothing.
        Assert.True(pending > 0);
        // The badge fills after an asynchronous load, so the assertion is retried for up to 15
        // seconds.
        cut.WaitForAssertion(() => Assert.Equal(pending.ToString(), cut.Find(".m-badge__badge").TextContent.Trim()), TimeSpan.FromSeconds(15));

        // Single throws unless exactly one bottom-bar button holds the label.
        cut.FindAll(".m-bottom-navigation .m-btn").Single(b => b.TextContent.Contains("订单")).Click();
        cut.WaitForText("机票订单");
        cut.FindAll(".m-bottom-navigation .m-btn").Single(b => b.TextContent.Contains("我的")).Click();
        cut.WaitForText("退出登录");
        Assert.Contains("m-btn--active", cut.FindAll(".m-bottom-navigation .m-btn").Single(b => b.TextContent.Contains("我的")).ClassName);
        cut.FindAll(".m-bottom-navigation .m-btn").Single(b => b.TextContent.Contains("首页")).Click();
        cut.WaitForText("我的申请单");
        cut.FindAll(".index-button-a").First(c => c.TextContent.Contains("我的申请单")).Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/apply/index", Uri(ctx)), TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task Apply_and_approval_frames_open_the_mobile_site_with_a_sign_for_the_user()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        using var http = new HttpClient();
        // Each pair is an app route and the path that route's frame asks the mobile site to open.
        foreach (var (path, asked) in new[] { ("/apply/index", "/form/index"), ("/approval/approval", "/approval?type=approval") })
        {
            ctx.Go(path);
            // HttpUtility.UrlEncode writes lower-case escapes, so "/form/index" is looked for as
            // "%2fform%2findex" inside the frame's src.
            var src = cut.WaitForElement($"iframe.SMMainIframe[src*='{System.Web.HttpUtility.UrlEncode(asked)}']").GetAttribute("src")!;
            Assert.StartsWith($"https://{AppHarness.ServiceDomain}/transfer?sign=", src);
            // The transfer page is fetched for real. Finding the asked path and the user's display
            // name in it shows that the sign carried who is signed in.
            var page = await http.GetStringAsync(src);
            Assert.Contains(System.Net.WebUtility.HtmlEncode(asked), page);
            Assert.Contains("张伟", page);
        }
    }

    [Fact]
    public async Task Order_entrance_hotel_and_train_pages_open()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/order-entrance");
        cut.WaitForText("火车票订单");
        // The pages let through only their own list of addresses, so the way leads back home and on.
        ctx.Go("/");
        ctx.Go("/apply/index");
        ctx.Go("/orderHotel");
        cut.WaitForText("酒店退单单");
        ctx.Go("/orderTrain");
        cut.WaitForText("改签订单");
    }

    [Fact]
    public async Task Domain_message_passes_the_base_address_and_a_message_returns_home()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/domainmessage");
        cut.WaitForText("ShowMessage In Blazor");
        // The page passes a .NET object reference first and the app's base address second. Last
        // takes the call made by this page load.
        var call = ctx.JSInterop.Invocations["initializeCrossOriginCommunication"].Last();
        Assert.Equal(ctx.Services.GetRequiredService<NavigationManager>().BaseUri, call.Arguments[1]);
        // Calls ShowMessage as the script would, on the renderer's dispatcher, and it leads home.
        await cut.InvokeAsync(((DotNetObjectReference<DomainMessage>)call.Arguments[0]!).Value.ShowMessage);
        cut.WaitForText("欢迎访问");
    }

    [Fact]
    public async Task The_privacy_article_opens_from_sign_in_with_the_servers_page()
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/");
        cut.WaitForElement("a[href='javascript:void(0)']").Click();
        var src = cut.WaitForElement(".m-dialog--active iframe").GetAttribute("src")!;
        // The dialog frames the server's privacy page at the API base.
        Assert.Equal(AppHarness.Api + "Policy/Privacy", src);
        using var http = new HttpClient();
        Assert.Contains("隐私政策", await http.GetStringAsync(src));
    }

    [Fact]
    public void An_unknown_address_shows_the_not_found_page_which_leads_to_sign_in()
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/no-such-page");
        // The job-number input only appears on the sign-in form, and the address has moved to
        // /login.
        cut.WaitForElement("input[placeholder='请输入工号']");
        Assert.EndsWith("/login", Uri(ctx));
    }
}
