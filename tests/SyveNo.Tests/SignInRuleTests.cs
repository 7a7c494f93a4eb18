/*
 * Each test opens the sign-in form in a fresh app, fills it through the harness and checks the
 * refusal: no stored token and no home page. The last theory feeds a deleted-account list through
 * the mocked localStorage to show that the block lasts a day.
 */
using Bunit;
using SyveNo.Libraries;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class SignInRuleTests(AppHarness app)
{
    /// <summary>
    /// An empty or missing token means nobody is signed in.
    /// </summary>
    static bool HasToken => !string.IsNullOrEmpty(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN));

    [Theory]
    [InlineData("Wrong@2024", false)]
    [InlineData("Syveno@2024", true)]
    public async Task A_wrong_password_or_picture_code_is_refused_and_leaves_no_token(string password, bool wrongCode)
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/");
        await app.FillSignIn(cut, "zhangwei", password, "SYVENO");
        // The second case keeps the right password but breaks the picture code.
        if (wrongCode)
        {
            var code = cut.Find("input[placeholder='请输入验证码']");
            // Adds one modulo 10000 and pads to four digits, so "0412" becomes "0413" and "9999"
            // wraps to "0000". The code always differs.
            code.Change(((int.Parse(code.GetAttribute("value")!) + 1) % 10000).ToString("D4"));
        }
        cut.Find("form").Submit();
        // The failed sign-in renews the picture; the form stays and nobody is signed in.
        cut.WaitForAssertion(() => Assert.Equal("", cut.Find("input[placeholder='请输入验证码']").GetAttribute("value") ?? ""), TimeSpan.FromSeconds(15));
        Assert.False(HasToken);
        Assert.DoesNotContain("欢迎访问", cut.Markup);
    }

    [Fact]
    public void An_unknown_company_code_is_named_and_shows_no_picture()
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/");
        cut.WaitForElement("input[placeholder='企业编号']").Change("NOSUCH");
        cut.WaitForText("未检索到可用企业编号信息");
        // No picture code is requested for an unknown company.
        Assert.Empty(cut.FindAll("img[src*='GetVerifyCode']"));
    }

    [Fact]
    public async Task Without_the_policy_tick_sign_in_is_stopped_with_its_message()
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/");
        await app.FillSignIn(cut, "zhangwei", "Syveno@2024", "SYVENO", agree: false);
        cut.Find("form").Submit();
        cut.WaitForText("请先阅读并同意隐私政策");
        Assert.False(HasToken);
    }

    [Fact]
    public async Task A_user_no_longer_employed_is_signed_out()
    {
        using var ctx = app.NewApp();
        var cut = ctx.Open("/");
        // A seeded user who is no longer employed fails like a wrong password.
        await app.FillSignIn(cut, "wangqiang", "Wang@2024", "SYVENO");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Equal("", cut.Find("input[placeholder='请输入验证码']").GetAttribute("value") ?? ""), TimeSpan.FromSeconds(15));
        Assert.False(HasToken);
        Assert.DoesNotContain("欢迎访问", cut.Markup);
    }

    [Theory]
    [InlineData(-2, true)]
    [InlineData(-26, false)]
    public async Task A_destroyed_account_cannot_sign_in_for_a_day(int hoursAgo, bool blocked)
    {
        using var ctx = app.NewApp();
        // The list has the shape that account deletion writes, stamped hoursAgo from now in
        // round-trip format. Two hours ago is inside the day; 26 hours ago is past it.
        var destroyed = $"[{{\"ClientCode\":\"SYVENO\",\"UserName\":\"zhangwei\",\"DestoryTime\":\"{DateTime.Now.AddHours(hoursAgo):O}\"}}]";
        ctx.JSInterop.Setup<string>("localStorage.getItem", i => "DestoryAccounts".Equals(i.Arguments[0])).SetResult(destroyed);
        var cut = ctx.Open("/");
        // Typed in other case: the rule compares the code upper-cased and the user lower-cased.
        await app.FillSignIn(cut, "ZhangWei", "Syveno@2024", "syveno");
        cut.Find("form").Submit();
        if (blocked)
        {
            cut.WaitForText("该账号已销毁,无法登录");
            Assert.False(HasToken);
        }
        else
            cut.WaitForText("欢迎访问");
    }
}
