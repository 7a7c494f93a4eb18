// Stand-in for the event arguments of Microsoft.AspNetCore.Components.WebView (not served here).
namespace Microsoft.AspNetCore.Components.WebView;

public class BlazorWebViewInitializingEventArgs : EventArgs
{
}

/// <summary>
/// Empty here, unlike the library's, which exposes the platform WebView.
/// </summary>
public class BlazorWebViewInitializedEventArgs : EventArgs
{
}

public enum UrlLoadingStrategy
{
    OpenExternally,
    OpenInWebView,
    CancelLoad,
}

public class UrlLoadingEventArgs(Uri url, UrlLoadingStrategy strategy) : EventArgs
{
    public Uri Url { get; } = url;

    public UrlLoadingStrategy UrlLoadingStrategy { get; set; } = strategy;
}
