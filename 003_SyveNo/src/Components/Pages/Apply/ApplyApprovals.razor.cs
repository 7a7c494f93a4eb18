/*
 * Shows an approval page from the mobile site inside an iframe, opened through its transfer
 * address with a token sign. OnParametersSetAsync sets the route type to "my" when it is missing,
 * then fetches the sign. Once the sign is non-blank, BuildRenderTree renders the iframe hidden
 * behind ComLoading until its onload handler sets iframeLoaded. After the first render, a
 * reference to this page and the base URI go to the script function
 * initializeCrossOriginCommunication, so script can call BackToBlazorHome; Dispose releases that
 * reference.
 */
using ClientApi;
using ClientApi.Basic;
using Commom;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Web;

namespace SyveNo.Components.Pages.Apply;

[Authorize]
[Route("/approval/{type?}")]
public class ApplyApprovals : ComponentBase, IDisposable
{
    [Parameter] public string type { get; set; } 

    [Inject]
    private ClientInfo _clientInfo { get; set; }
    [Inject]
    private NavigationManager _navManager { get; set; }
    [Inject]
    IPopupService _popSvc { get; set; }
    [Inject]
    private IJSRuntime _js { get; set; }
    [Inject]
    private AuthorizeApi authorizeApi { get; set; }
    /// <summary>
    /// Stays empty until GetTokenSign succeeds, and while it is blank iframeUrl is empty and
    /// nothing renders.
    /// </summary>
    public string sign { get; set; } = "";
    public string iframeUrl
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(sign)) 
            {
                // The whole path is encoded so its own ? and = stay inside the url value: type
                // "my" gives %2fapproval%3ftype%3dmy.
                var uri = HttpUtility.UrlEncode("/approval?type=" + this.type);
                return $"https://{_clientInfo.MobileDomain}/transfer?sign={this.sign}&url={uri}";
            }
            return "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrWhiteSpace(sign))
        {
            builder.OpenElement(0, "iframe");
            builder.AddAttribute(1, "class", "SMMainIframe");
            builder.AddAttribute(2, "src", iframeUrl);
            // The iframe is hidden rather than left out, so it can load and raise onload while the
            // spinner shows.
            builder.AddAttribute(3, "style", !iframeLoaded ? "display:none" : "");
            builder.AddAttribute(4, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, IFrameLoaded));
            builder.CloseElement();
            if (!iframeLoaded)
            {
                builder.OpenComponent<ComLoading>(5);
                builder.CloseComponent();
            }
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        type = type ?? "my";
        var signRes = await this.authorizeApi.GetTokenSign();
        if (signRes.Success)
        {
            this.sign = signRes.Dto ?? "";
        }
    }
    bool iframeLoaded = false;

    private void IFrameLoaded(ProgressEventArgs e)
    {
        // The callback's receiver is this page, so Blazor re-renders it after this handler, which
        // shows the iframe and drops ComLoading.
        iframeLoaded = true;
    }
    DotNetObjectReference<ApplyApprovals> _dotNetRef;
    protected override void OnInitialized()
    {
        StatusBarHelper.SetTransBar();
        _dotNetRef = DotNetObjectReference.Create(this);
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            var baseUri = _navManager.BaseUri;
            // This runs only on the first render, so the script gets one reference per page
            // instance.
            await _js.InvokeVoidAsync("initializeCrossOriginCommunication", _dotNetRef, baseUri);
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
