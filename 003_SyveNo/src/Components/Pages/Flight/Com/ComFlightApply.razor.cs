/*
 * Shows a flight order's application details, with toggles for a bottom ticket fare sheet and a
 * fee breakdown. After the first render it registers a navigation-changing handler, so that
 * leaving the page while the ticket sheet is open closes the sheet and cancels that navigation.
 * Dispose releases the registration.
 */
using static SyveNo.Components.Pages.Flight.Models.ModelFlightOrderDetails;
using static SyveNo.Components.Pages.Flight.Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsPassenger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using SyveNo.Components.Pages.Flight.Com;
using SyveNo.Components.Pages.Flight.Models;
using Masa.Blazor;
using Shares;
using ClientApi.Basic;
using MiroNex.Order;
using System;
using System.Threading.Tasks;
namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public partial class ComFlightApply : ComponentBase, IDisposable
    {
        [Inject] private OrderApi _orderApi { get; set; } 
        [Inject] private NavigationManager _navManager { get; set; }
        [Inject] private AuthorizeApi _authorizeApi { get; set; }
        [Inject] private IPopupService _popSvc { get; set; }
        /// <summary>
        /// Defaults to an empty model so the component has an object to render before the parent
        /// supplies one.
        /// </summary>
        [Parameter] public ModelFlightOrderDetailsApply apply { get; set; } = new ModelFlightOrderDetailsApply();
        [Parameter] public Shares.Enums.EnumTravelMode TravelMode { get; set; }

        bool eye { get; set; } = false;
        bool ticketBottomSheet { get; set; } = false;
        ModelFlightOrderDetailsTicket? currentTicket { get; set; }

        /// <summary>
        /// 显示隐藏票价明细
        /// </summary>
        bool showFeesDetails { get; set; } = false;

        /// <summary>
        /// 打开关闭底部票价表格
        /// </summary>
        /// <param name="ticket"></param>
        void mToggleTicketBottomSheet(ModelFlightOrderDetailsTicket ticket)
        {
            this.ticketBottomSheet = !this.ticketBottomSheet;
            // The ticket is stored even when the sheet is closing, so currentTicket keeps the last
            // ticket passed in.
            this.currentTicket = ticket;
        }

        /// <summary>
        /// 打开关闭票价明细
        /// </summary>
        void mToggleFeesDetails()
        {
            this.showFeesDetails = !this.showFeesDetails;
        }

        IDisposable? registration;
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Registered only once, on the first render, so repeated renders do not add
                // duplicate handlers.
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            // When the sheet is open, the first navigation attempt, such as a back press, only
            // closes the sheet. The next attempt proceeds because the flag is now false.
            if (ticketBottomSheet)
            {
                ticketBottomSheet = false;
                context.PreventNavigation();
            }
            // Re-renders so the closed sheet is shown, since this handler is not a UI event that
            // refreshes the component on its own.
            StateHasChanged();
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// The registration stays null if the component never rendered, so Dispose then does
        /// nothing.
        /// </summary>
        public void Dispose() => registration?.Dispose();
    }
}
