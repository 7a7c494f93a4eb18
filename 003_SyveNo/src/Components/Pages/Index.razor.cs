/*
 * Home page for signed-in users: it resets the shared flight search state whenever parameters are
 * set, loads user info and the pending approval count, asks the upgrade dialog to check for a new
 * version, and limits navigation away from the page to a fixed list of routes. The navigation
 * guard is registered after the first render and removed in Dispose.
 */
using ClientApi.Order;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Components.Shared;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares.Enums;

namespace SyveNo.Components.Pages
{
    [Authorize]
    [Route("/")]
    public partial class Index : IDisposable
    {
        [Inject]
        private FlightStateContainer flightState { get; set; }

        [Inject]
        private ApprovalApi _approvalApi { get; set; }

        [Inject]
        private IPopupService _popSvc { get; set; }

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        private UserService _userSvc { get; set; }

        [Inject]
        private NavigationManager _navManager { get; set; }
        private int pendingApprovalCount = 0;
        private ComDialogUpgrade refComDialogUpgrade;
        private ModelUserInfo userInfo;

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // New objects replace any search request, exchange request and results left in the
            // injected container before the base parameters are applied, so the page starts from
            // an empty flight search.
            flightState.SearchRq = new FlightSearchRqModel();
            flightState.ExchangeRq = new ModelExchangeOrRefundReq();
            flightState.SearchRss = new List<FlightSearchRsModel>();
            await base.SetParametersAsync(parameters);
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // A failure here only shows a toast, and loading continues below.
                StatusBarHelper.SetGrayBar();
            }
            catch
            {
                await _popSvc.ShowToast("SetGrayBar报错");
            }


            try
            {
                // If any of these three calls throws, the ones after it are skipped and the
                // exception message is shown; for example, if the count call fails,
                // pendingApprovalCount stays 0 and no version check runs.
                userInfo = await _userSvc.GetUserInfo();
                var approvalCountRes = await _approvalApi.GetPendingApprovalCount(null);
                pendingApprovalCount = approvalCountRes.Dto;

                await refComDialogUpgrade.GetVersionNew();
            }
            catch (Exception ex)
            {
                await _popSvc.ShowToast(ex.Message);
            }
        }

        /// <summary>
        /// The mouse event is ignored; it navigates without a full reload and adds a history entry.
        /// </summary>
        private void mRedirect(MouseEventArgs e, string url)
        {
            _navManager.NavigateTo(url, false, false);
        }

        IDisposable? registration;

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // The handler is registered only on the first render, so later renders don't
                // register it again.
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            var allowedTargets = new string[] {"/","/login", "/order-entrance", "/me" , "/flight-search" , "/apply/index" , "/approval/approval", "/approval/my", "/domainmessage" };
            // The match is exact and case-sensitive, so a target with a query string, such as
            // "/me?tab=1", is not in the list and is blocked.
            var isAllowed = allowedTargets.Contains(context.TargetLocation);
            if (!isAllowed)
                context.PreventNavigation();

            StateHasChanged();

            return ValueTask.CompletedTask;
        }


        public void Dispose()
        {
            // registration is still null if the page never rendered.
            registration?.Dispose();
        }
    }
}
