// Stand-in for the phone and its WebView: starts the app through MauiProgram.CreateMauiApp(), creates MainPage and
// serves its BlazorWebView (host page and root components) as interactive server components at http://127.0.0.1:5000.
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using SyveNo;
using SyveNo.Host;

Essentials.Install();
MauiApp mauiApp = MauiProgram.CreateMauiApp();
MainPage mainPage = new();
BlazorWebView webView = (BlazorWebView)mainPage.Content;

var builder = WebApplication.CreateBuilder(args);
// The framework script and the static files of the app and its libraries, as the build left them.
builder.WebHost.UseStaticWebAssets();
builder.WebHost.UseUrls(Environment.GetEnvironmentVariable("SYVENO_HOST_URL") ?? "http://127.0.0.1:5000");
// The app's own registrations, as the phone's container holds them; the web host keeps its own where both register one.
// Each browser is a phone of its own: what the app keeps once per phone is kept once per browser session here.
foreach (ServiceDescriptor service in MauiProgram.Services)
    builder.Services.TryAdd(Essentials.PerPhone(service));
builder.Services.AddSingleton(webView);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
webView.OnInitializing(new BlazorWebViewInitializingEventArgs());
string hostPage = Path.Combine(AppContext.BaseDirectory, webView.HostPage ?? "wwwroot/index.html");
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetDirectoryName(hostPage)!) });
app.UseRouting();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<HostPage>().AddInteractiveServerRenderMode();
app.Lifetime.ApplicationStarted.Register(() => webView.OnInitialized(new BlazorWebViewInitializedEventArgs()));
app.Run();
