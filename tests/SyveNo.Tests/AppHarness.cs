using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SyveNo.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyveNo.Tests;

/// <summary>
/// The back-end replacement on this machine's own ports and the app joined as MauiProgram joins it, as
/// the phone stand-in runs it; each test renders the app's Routes in its own bUnit context.
/// </summary>
public sealed class AppHarness : IAsyncLifetime
{
    /// <summary>The server's two ports: SYVENO_TEST_PORT and the next one (26100 and 26101 unless set).</summary>
    public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("SYVENO_TEST_PORT") ?? "26100");
    public static readonly string Api = $"http://127.0.0.1:{Port}/";
    public static readonly string ServiceDomain = $"localhost:{Port + 1}";

    public WebApplication Server { get; private set; } = default!;

    public ServerStore Store => Server.Services.GetRequiredService<ServerStore>();

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("SYVENO_API_URL", Api);
        Environment.SetEnvironmentVariable("SYVENO_PAY_URL", $"https://{ServiceDomain}/Pay");
        Environment.SetEnvironmentVariable("SYVENO_PRIVACY_URL", Api + "Policy/Privacy");
        Host.Essentials.Install(Path.Combine(Path.GetTempPath(), $"syveno-tests-{Guid.NewGuid():N}.json"));
        Server = ServerApp.Build([$"--urls=http://127.0.0.1:{Port};https://{ServiceDomain}"]);
        await Server.StartAsync();
        MauiProgram.CreateMauiApp();
    }

    public async Task DisposeAsync() => await Server.DisposeAsync();

    /// <summary>The picture code that the sign-in page's picture shows, fetched as a browser fetches it.</summary>
    public async Task<string> VerifyCodeOf(string pictureUrl)
    {
        using var http = new HttpClient();
        (await http.GetAsync(pictureUrl)).EnsureSuccessStatusCode();
        return Store.PeekVerifyCode(System.Web.HttpUtility.ParseQueryString(new Uri(pictureUrl).Query)["sign"]!)!;
    }

    /// <summary>Signs in through the sign-in page, as a person does, and waits for the home page.</summary>
    public async Task<IRenderedComponent<Routes>> SignIn(BunitContext ctx, string userName = "zhangwei", string password = "Syveno@2024", string company = "SYVENO")
    {
        var cut = ctx.Open("/");
        await FillSignIn(cut, userName, password, company);
        cut.Find("form").Submit();
        cut.WaitForText("欢迎访问");
        return cut;
    }

    public async Task FillSignIn(IRenderedComponent<Routes> cut, string userName, string password, string company, bool agree = true)
    {
        cut.WaitForElement("input[placeholder='请输入工号']").Change(userName);
        cut.Find("input[placeholder='企业编号']").Change(company);
        var picture = cut.WaitForElement("img[src*='GetVerifyCode']", TimeSpan.FromSeconds(10)).GetAttribute("src")!;
        cut.Find("input[placeholder='请输入密码']").Change(password);
        cut.Find("input[placeholder='请输入验证码']").Change(await VerifyCodeOf(picture));
        if (agree)
            cut.FindAll("div[blazor\\:onclick]").Last(d => d.TextContent.Contains("我已阅读并同意")).Click();
    }

    /// <summary>A new app session (bUnit context) with the app's registrations and nobody signed in.</summary>
    public BunitContext NewApp()
    {
        Preferences.Default.Clear();
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Added after bUnit's own, so that the app's (authorization among them) are the ones resolved.
        foreach (var service in MauiProgram.Services)
            ctx.Services.Add(service);
        return ctx;
    }
}

[CollectionDefinition(nameof(AppCollection))]
public class AppCollection : ICollectionFixture<AppHarness>
{
}

public static class AppTestExtensions
{
    /// <summary>Renders the app's Routes at an address, as MainPage's BlazorWebView shows it.</summary>
    public static IRenderedComponent<Routes> Open(this BunitContext ctx, string uri)
    {
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        return ctx.Render<Routes>();
    }

    public static void Go(this BunitContext ctx, string uri) => ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    public static void WaitForText(this IRenderedComponent<Routes> cut, string text, int seconds = 15)
        => cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup), TimeSpan.FromSeconds(seconds));
}
