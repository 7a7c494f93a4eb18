/*
 * Sends the browser to the login page as soon as the component initializes, and shows a redirect
 * message until the navigation takes effect.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared;

[Authorize]
public class RedirectToLogin : ComponentBase
{
    [Inject] private NavigationManager navigationManager { get; set; }

    [Inject] private IPopupService _popSvc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"loader loader-bouncing\" style=\"text-align:center;\"><span>Redirecting...</span></div>");
    }

    protected override void OnInitialized()
    {
        // forceLoad false keeps this a client-side route change, and replace false leaves the
        // current page in browser history.
        navigationManager.NavigateTo("/login", forceLoad: false, replace: false);
    }
}
