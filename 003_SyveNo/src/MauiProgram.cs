using SyveNo.Components.Layout;
using SyveNo.Models;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebView.Maui;
using SyveNo.Data;
using SyveNo.Libraries;
using SyveNo.Services;
using Blazored.LocalStorage;
using ClientApi;
using Masa.Blazor;
using Masa.Blazor.Presets;
using MiroNex.Basic;
using Shares.Dtos;
using ClientApi.Order;
using ClientApi.Config;
using MiroNex.Order;
using MiroNex.Provider;
using ClientApi.Basic;
using CommunityToolkit.Maui;
using SyveNo.State;
using Microsoft.AspNetCore.Authorization;
using Shares.Dtos.DM;

namespace SyveNo;

public static class MauiProgram
{
    public static IServiceCollection Services;

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        Services = builder.Services;
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });

        builder.Services.AddMauiBlazorWebView();
        string baseAddress = "";
#if ANDROID
        baseAddress = "https://client.airline.example/";
        builder.Services.AddSingleton<IUpgradeService, AndroidUpgradeService>();
#else
        // SYVENO_API_URL points the app at another back end (this machine's, in a run here).
        baseAddress = Environment.GetEnvironmentVariable("SYVENO_API_URL") ?? "http://192.168.1.42:26000/";
        builder.Services.AddScoped<IUpgradeService, UpgradeService>();
#endif


        builder.Services.AddMasaBlazor(options =>
        {
            options.Locale = new BlazorComponent.Locale("zh-CN", "en-US");
            options.Defaults = new Dictionary<string, IDictionary<string, object?>?>
            {
                {
                    "PopupService.Snackbar",
                    new Dictionary<string, object?>()
                    {
                        { nameof(Snackbar.Position), SnackPosition.TopCenter },
                        { nameof(Snackbar.Closeable), true },
                        { nameof(Snackbar.MaxCount), 1 },
                        { nameof(Snackbar.Timeout), 3000},
                        { nameof(Snackbar.Outlined),true},
                    }
                },
                {
                    "PopupService.ProgressCircular",
                    new Dictionary<string, object?>()
                    {
                        { nameof(ProgressCircular.Color), "white" }
                    }
                },
                {
                    "PopupService.ProgressLinear",
                    new Dictionary<string, object?>()
                    {
                        { nameof(ProgressLinear.Color), "white" }
                    }
                },
                {
                    "PopupService.Confirm",
                    new Dictionary<string, object?>()
                    {
                        {
                            nameof(ConfirmOptions.OkProps), new Action<ModalButtonProps>(u =>
                            {
                                u.Class = "text-capitalize";
                            })
                        },
                        {
                            nameof(ConfirmOptions.CancelProps), new Action<ModalButtonProps>(u =>
                            {
                                u.Class = "text-capitalize";
                            })
                        },
                    }
                }
            };
            options.ConfigureTheme(theme =>
            {
                theme.Themes.Light.Primary = "#003a8f";
                theme.Themes.Light.Error = "#e60012";
                theme.Themes.Light.UserDefined["primarybg"] = "#003a8f";
                theme.Themes.Light.UserDefined["bg"] = "#eeeeee";
                theme.Themes.Light.UserDefined["lightprimary"] = "#E8EAF6";

                theme.Themes.Dark.Primary = "#999999";
                theme.Themes.Dark.UserDefined["primarybg"] = "#000000";
                theme.Themes.Dark.UserDefined["bg"] = "#000000";
                theme.Themes.Dark.UserDefined["lightprimary"] = "#E8EAF6";
            });
        });
        #region 公共服务
        builder.Services.AddScoped<HttpInterceptor>(); // 拦截器
        builder.Services.AddSingleton<List<DtoCity>>();
        builder.Services.AddSingleton<List<DtoDestinationCity>>();
        builder.Services.AddSingleton((sp) =>
        {
#if ANDROID
            return new Settings { ApiUrl = "https://client-dev.airline.example/", PayUrl = "https://p.airline.example", PolicyPrivacyUrl = "https://www.airline.example/Policy/Privacy" };
#else
            return new Settings { ApiUrl = baseAddress.TrimEnd('/'), PayUrl = Environment.GetEnvironmentVariable("SYVENO_PAY_URL") ?? "https://p.airline.example", PolicyPrivacyUrl = Environment.GetEnvironmentVariable("SYVENO_PRIVACY_URL") ?? "https://www.airline1.example/Policy/Privacy" };
#endif
        });
        // base address - API server
        builder.Services.AddScoped(sp => new HttpClient(sp.GetRequiredService<HttpInterceptor>()) { BaseAddress = new Uri(baseAddress) });
        #endregion
        #region 动态httpclient
        builder.Services.AddScoped<ClientInfo>(sp => PreferencesHelper.GetObj<ClientInfo>(PreferencesConst.CLIENT_INFO) ?? new ClientInfo());

        builder.Services.AddScoped(sp => new Func<ClientInfo, HttpClient>((info) =>
        {
            HttpClient httpClient = new(sp.GetRequiredService<HttpInterceptor>());
            if (info.ServiceDomain != "")
                httpClient.BaseAddress = new Uri($"https://{info.ServiceDomain}");
            return httpClient;
        }));
        #endregion
        #region 第三方api
        builder.Services.AddScoped<EnvironmentApi>();
        builder.Services.AddScoped<RegionApi>();
        builder.Services.AddScoped<OrderApi>();
        builder.Services.AddScoped<SignApi>();
        builder.Services.AddScoped<FlightControlApi>();
        builder.Services.AddScoped<FlightStandardApi>();
        builder.Services.AddScoped<BasicConfigApi>();
        builder.Services.AddScoped<TicketApplyApi>();
        builder.Services.AddScoped<AuthorizeApi>();
        builder.Services.AddScoped<ClientApi.Config.UserApi>();
        builder.Services.AddScoped<ClientApi.Order.UserApi>();
        builder.Services.AddScoped<FlightApi>();
        builder.Services.AddScoped<ApprovalApi>();

        builder.Services.AddScoped<UserService>();
        builder.Services.AddScoped<StateService>();

        #endregion
        #region base service

        builder.UseMauiCommunityToolkit();

        builder.Services.AddScoped<DestinationService>();

        builder.Services.AddBlazoredLocalStorage();
        #endregion

        builder.Services.AddSingleton<FlightStateContainer>();
        builder.Services.AddSingleton<PageStateContainer>();

        builder.Services.AddAuthorizationCore();
        builder.Services.AddScoped<AuthenticationStateProvider, ExternalAuthStateProvider>();
        return builder.Build();
    }
}
