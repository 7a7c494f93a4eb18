/*
 * Renders a page with a button that navigates to the root, a button that calls ShowMessage, and an
 * embedded iframe. After the first render it passes a .NET object reference and the app's base URI
 * to the JavaScript function initializeCrossOriginCommunication. That script can then call the
 * JSInvokable ShowMessage, which shows a toast and returns to the root.
 */
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SyveNo.Components.Pages;

/// <summary>
/// 消息页面
/// </summary>
[Authorize]
[Route("/domainmessage")]
public class DomainMessage : ComponentBase, IDisposable
{
    [Inject] IPopupService _popSvc { get; set; }

    [Inject] NavigationManager _navManager { get; set; }

    [Inject] IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Created in OnInitialized, so it exists before the first render's interop call. It is
    /// released in Dispose.
    /// </summary>
    private DotNetObjectReference<DomainMessage> _dotNetRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>My Component</h3>\r\n");
        builder.OpenElement(1, "button");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/", false, false)));
        builder.AddMarkupContent(3, "返回");
        builder.CloseElement();
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMessage));
        builder.AddContent(6, "ShowMessage In Blazor");
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n\r\n<iframe id=\"myIframe\" src=\"https://app-dev.example/login\" width=\"100%\" height=\"1000\"></iframe>");
    }

    protected override void OnInitialized()
    {
        _dotNetRef = DotNetObjectReference.Create(this);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // JS interop becomes available after rendering, and the first-render check sets up the
        // script only once.
        if (firstRender)
        {
            var url = _navManager.BaseUri;
            await JSRuntime.InvokeVoidAsync("initializeCrossOriginCommunication", _dotNetRef, url);
        }
    }

    /// <summary>
    /// Reached from the button and from JavaScript. It awaits the toast, then navigates to the root
    /// without forcing a page reload.
    /// </summary>
    [JSInvokable]
    public async Task ShowMessage()
    {
        Console.WriteLine("Button clicked!");
        await _popSvc.ShowToast("iframe进来的消息,返回上一页");
        _navManager.NavigateTo("/", false, false);
    }

    // 释放dotNet对象
    public void Dispose()
    {
        _dotNetRef?.Dispose();
    }
}
