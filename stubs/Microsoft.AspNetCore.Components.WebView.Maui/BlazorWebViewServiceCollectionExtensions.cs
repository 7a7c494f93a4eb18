// Stand-in for AddMauiBlazorWebView() of Microsoft.AspNetCore.Components.WebView.Maui (not served here).
namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>Marks the services as those of a Blazor web view; the host adds the rendering services.</summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services;
}
