// Stand-in for the phone's WebView: the page that renders the BlazorWebView's host page (index.html's head) and its
// root components as interactive server components.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace SyveNo.Host;

[Route("/{*path}")]
public class HostPage : ComponentBase
{
    [Inject] private BlazorWebView WebView { get; set; } = default!;

    [Parameter] public string? path { get; set; }

    private string Head()
    {
        string html = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, WebView.HostPage ?? "wwwroot/index.html"));
        return Regex.Match(html, "<head>(.*)</head>", RegexOptions.Singleline).Groups[1].Value;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<!DOCTYPE html>");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "zh-CN");
        builder.OpenElement(3, "head");
        builder.AddMarkupContent(4, Head());
        builder.CloseElement();
        builder.OpenElement(5, "body");
        foreach (RootComponent root in WebView.RootComponents)
        {
            builder.OpenElement(6, "div");
            builder.SetKey(root);
            builder.AddAttribute(7, "id", root.Selector?.TrimStart('#'));
            builder.OpenComponent(8, root.ComponentType!);
            foreach (var parameter in root.Parameters ?? new Dictionary<string, object?>())
                builder.AddComponentParameter(9, parameter.Key, parameter.Value);
            // Each root component runs as an interactive server component in a browser circuit,
            // without prerendering, whereas BlazorWebView renders them inside the app's own
            // process.
            builder.AddComponentRenderMode(new InteractiveServerRenderMode(prerender: false));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.AddMarkupContent(10, "<div id=\"blazor-error-ui\">An unhandled error has occurred. <a href=\"\" class=\"reload\">Reload</a></div>");
        builder.AddMarkupContent(11, "<script src=\"_framework/blazor.web.js\"></script>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
