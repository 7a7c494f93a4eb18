// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui's BlazorWebView (not served here): a MAUI View that
// holds the host page and the root components; the host program (stubs/SyveNo.Host) serves them and raises the events.
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.WebView;

[assembly: Microsoft.Maui.Controls.XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : Microsoft.Maui.Controls.View
{
    public string? HostPage { get; set; }

    public string StartPath { get; set; } = "/";

    public RootComponentsCollection RootComponents { get; } = new();

    public event EventHandler<BlazorWebViewInitializingEventArgs>? BlazorWebViewInitializing;

    public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;

    public event EventHandler<UrlLoadingEventArgs>? UrlLoading;

    /// <summary>Raised by the host before the web view starts, as a platform web view would.</summary>
    public void OnInitializing(BlazorWebViewInitializingEventArgs args) => BlazorWebViewInitializing?.Invoke(this, args);

    /// <summary>Raised by the host once the web view runs.</summary>
    public void OnInitialized(BlazorWebViewInitializedEventArgs args) => BlazorWebViewInitialized?.Invoke(this, args);

    /// <summary>Raised by the host for a link that leaves the app; the handler may change the strategy.</summary>
    public UrlLoadingStrategy OnUrlLoading(Uri url)
    {
        var args = new UrlLoadingEventArgs(url, url.Host is "0.0.0.0" or "127.0.0.1" or "localhost" ? UrlLoadingStrategy.OpenInWebView : UrlLoadingStrategy.OpenExternally);
        UrlLoading?.Invoke(this, args);
        return args.UrlLoadingStrategy;
    }
}

public class RootComponentsCollection : ObservableCollection<RootComponent>
{
}

public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }

    public IDictionary<string, object?>? Parameters { get; set; }
}
