/*
 * Shows its content, waits two seconds, then navigates to the login page.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SyveNo.Components.Pages
{
    [Authorize]
    public partial class RedirectToLogin : ComponentBase
    {
        [Inject]
        NavigationManager _navManager { get; set; } = null!;
        [Inject]
        IPopupService _popSvc { get; set; } = null!;
        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// This runs after every render, not only the first. Each render starts its own two-second
        /// delay, which ends in its own navigation to the login page.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            await Task.Delay(2000);
            _navManager.NavigateTo("/login", false, false);
            base.OnAfterRender(firstRender);
        }
    }
}
