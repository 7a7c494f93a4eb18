/*
 * Shows the mobile site's form list inside an iframe within an MMain container, opened through the
 * transfer address with a token sign. Each time parameters are set, it applies the status bar
 * setting and fetches the sign. Once the sign is non-blank, the iframe renders hidden behind
 * ComLoading until its onload handler sets iframeLoaded. After the first render, a reference to
 * this page and the base URI go to initializeCrossOriginCommunication, so script can call
 * BackToBlazorHome, and Dispose releases that reference.
 */
using ClientApi;
using ClientApi.Basic;
using Commom;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Web;

namespace SyveNo.Components.Pages.Apply;

[Authorize]
[Route("/apply/index")]
public class Applys : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager _navManager { get; set; }
    [Inject]
    private ClientInfo _clientInfo { get; set; }
    [Inject]
    private AuthorizeApi authorizeApi { get; set; }
    [Inject]
    IPopupService _popSvc { get; set; }
    [Inject]
    private IJSRuntime _js { get; set; }
    public string sign { get; set; } = "";
    public string iframeUrl
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(sign))
            {
                // url is already encoded, so it is inserted as is.
                return $"https://{_clientInfo.MobileDomain}/transfer?sign={this.sign}&url={this.url}";
            }
            return "";
        }
    }
    /// <summary>
    /// The path is encoded once when the page is constructed: "/form/index" becomes
    /// %2fform%2findex.
    /// </summary>
    public string url = HttpUtility.UrlEncode("/form/index");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MMain>(0);
        builder.AddComponentParameter(1, "Class", "SMMain");
        // The iframe and spinner are built as MMain's child content, so they render inside that
        // container.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(main =>
        {
            if (!string.IsNullOrWhiteSpace(sign))
            {
                main.OpenElement(3, "iframe");
                main.AddAttribute(4, "class", "SMMainIframe");
                main.AddAttribute(5, "src", iframeUrl);
                // Hidden rather than omitted, so the iframe can load and raise onload while the
                // spinner shows.
                main.AddAttribute(6, "style", !iframeLoaded ? "display:none" : "");
                main.AddAttribute(7, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, IFrameLoaded));
                main.CloseElement();
                if (!iframeLoaded)
                {
                    main.OpenComponent<ComLoading>(8);
                    main.CloseComponent();
                }
            }
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n\r\n<script></script>");
    }

    protected override async Task OnParametersSetAsync()
    {
        StatusBarHelper.SetTransBar();

        var signRes = await this.authorizeApi.GetTokenSign();

        // On failure sign keeps its old value, so the page stays empty if it never got one.
        if (signRes.Success)
        {
            this.sign = signRes.Dto ?? "";
        }
    }
    private bool iframeLoaded = false;

    private void IFrameLoaded(ProgressEventArgs e)
    {
        // The callback's receiver is this page, so it re-renders after this handler and reveals
        // the iframe.
        iframeLoaded = true;
    }
    DotNetObjectReference<Applys> _dotNetRef;
    protected override void OnInitialized()
    {
        _dotNetRef = DotNetObjectReference.Create(this);
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            var baseUri = _navManager.BaseUri;
            // Writes the base URI to the console before handing it to the script.
            Console.WriteLine($"Base URI: {baseUri}");
            await _js.InvokeVoidAsync("initializeCrossOriginCommunication", _dotNetRef,baseUri);
        }
    }

    [JSInvokable]
    public void BackToBlazorHome()
    {
        _navManager.NavigateTo("/", false, false);
    }

    /// <summary>
    /// Releases the reference handed to the page script, so the script no longer keeps this page.
    /// </summary>
    public void Dispose() => _dotNetRef?.Dispose();
}
