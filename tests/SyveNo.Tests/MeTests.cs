/*
 * Signs in, walks through the personal pages and checks each action both on screen and where it
 * lands. Sign-out and account deletion are checked by the stored token. The edited phone number is
 * checked in the shared store. Deletion is also checked by the localStorage write that the sign-in
 * rule reads back.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SyveNo.Libraries;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class MeTests(AppHarness app)
{
    /// <summary>
    /// A missing or empty stored token counts as signed out.
    /// </summary>
    static bool HasToken => !string.IsNullOrEmpty(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN));

    /// <summary>
    /// Waits for the question, then presses the confirm dialog's OK button. Find throws if no OK
    /// button is rendered.
    /// </summary>
    static void Confirm(IRenderedComponent<Routes> cut, string question)
    {
        cut.WaitForText(question);
        cut.Find(".m-confirm__ok").Click();
    }

    [Fact]
    public async Task My_page_shows_the_user_and_signs_out_after_the_confirm()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/me");
        cut.WaitForText("企业：思维诺科技有限公司");
        Assert.Contains("工号：zhangwei", cut.Markup);
        cut.FindAll(".m-list-item").Single(i => i.TextContent.Contains("退出登录")).Click();
        Confirm(cut, "您确定要登出当前账户吗?");
        cut.WaitForElement("input[placeholder='请输入工号']");
        Assert.False(HasToken);
    }

    [Fact]
    public async Task My_information_saves_the_contact_and_the_server_returns_it()
    {
        using var ctx = app.NewApp();
        // The second seeded user is edited here, so the default user's phone stays as the other
        // tests expect.
        var cut = await app.SignIn(ctx, "lina", "Lina@2024");
        ctx.Go("/me");
        // Opened from /me, the way the page is reached in the app.
        ctx.Go("/me-info");
        cut.WaitForText("研发部");
        cut.FindAll(".m-list-item").First(i => i.TextContent.Contains("手机号")).Click();
        cut.WaitForElement(".m-bottom-sheet--active input").Change("13912345678");
        cut.FindAll("button").Single(b => b.TextContent.Contains("确认修改")).Click();
        cut.WaitForText("个人信息已更新");
        // The edit sheet has closed once no active sheet input is left.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".m-bottom-sheet--active input")), TimeSpan.FromSeconds(15));
        // The number is read from the server's store, so it was saved and not just shown.
        Assert.Equal("13912345678", app.Store.UserByName("lina")!.Phone);
        // A wrong number is refused by the form and not sent.
        cut.FindAll(".m-list-item").First(i => i.TextContent.Contains("手机号")).Click();
        // Three digits fail the phone format check.
        cut.WaitForElement(".m-bottom-sheet--active input").Change("139");
        cut.FindAll("button").Single(b => b.TextContent.Contains("确认修改")).Click();
        cut.WaitForText("格式验证失败，请检查");
        Assert.Equal("13912345678", app.Store.UserByName("lina")!.Phone);
    }

    [Fact]
    public async Task Travel_policy_page_shows_the_organizations_standard()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/me");
        ctx.Go("/standards");
        cut.WaitForText("舱位级别控制");
        Assert.Contains("不允许预订机票", cut.Markup);
    }

    [Fact]
    public async Task Settings_check_updates_clear_the_cache_and_delete_the_account()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/me");
        ctx.Go("/setting/index");
        cut.WaitForText("当前版本");
        cut.FindAll(".m-list-item").Single(i => i.TextContent.Contains("当前版本")).Click();
        cut.WaitForText("不支持软件内更新");
        cut.FindAll(".m-list-item").Single(i => i.TextContent.Contains("清理缓存")).Click();
        cut.WaitForText("清理完成");
        cut.FindAll(".m-list-item").Single(i => i.TextContent.Contains("隐私政策")).Click();
        Assert.Equal(AppHarness.Api + "Policy/Privacy", cut.WaitForElement(".m-dialog--active iframe").GetAttribute("src"));

        cut.FindAll(".m-list-item").Single(i => i.TextContent.Contains("删除账户")).Click();
        Confirm(cut, "删除后将无法使用当前账号登录系统");
        cut.WaitForElement("input[placeholder='请输入工号']");
        Assert.False(HasToken);
        // Last picks the newest write to the DestoryAccounts key among all setItem calls. Its JSON
        // must name the user and the company code, which SignInRuleTests feeds back to block
        // sign-in.
        var saved = ctx.JSInterop.Invocations["localStorage.setItem"].Last(i => "DestoryAccounts".Equals(i.Arguments[0]));
        Assert.Contains("zhangwei", saved.Arguments[1]!.ToString());
        Assert.Contains("SYVENO", saved.Arguments[1]!.ToString());
    }
}
