/*
 * Sends any visitor to the login page as soon as it initializes, so this route never shows content
 * of its own.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SyveNo.Components.Pages
{
    [Authorize]
    [Route("/notfound-page")]
    public partial class NotFoundPage : ComponentBase
    {
        [Inject]
        NavigationManager _navManager { get; set; } = null!;
        [Inject]
        IPopupService _popSvc { get; set; } = null!;
        protected override void OnInitialized()
        {
            // The two false arguments mean no full page reload and a new history entry instead of
            // replacing the current one.
            _navManager.NavigateTo("/login", false, false);
            base.OnInitialized();
        }
    }
}
