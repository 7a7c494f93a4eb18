/*
 * Waits for an order to be paid and then leaves the payment page. The route supplies the order id
 * and an optional apply id. Each time parameters are set, the sign and return-path query values
 * are read and a five-second timer is started. Each tick asks the order API whether the order can
 * be paid. Once the response reports the paid state, the timer stops, a toast is shown and the
 * page navigates to the return path, replacing its own history entry. Dispose releases the timer.
 */
using ClientApi.Basic;
using Common;
using MiroNex.Order;
using SyveNo.Libraries;
using SyveNo.Libraries.Extensions;
using SyveNo.Models;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Components.Pages
{
    [Authorize]
    [Route("/pay/{id:guid}/{applyId:guid?}")]
    public partial class Pay : ComponentBase, IDisposable
    {
        [Inject]
        Settings _settings { get; set; } = null!;
        [Parameter]
        public Guid id { get; set; }
        [Parameter]
        public Guid applyId { get; set; }

        [Inject]
        NavigationManager _navManager { get; set; } = null!;
        [Inject]
        OrderApi _orderApi { get; set; } = null!;
        [Inject]
        IPopupService _popSvc { get; set; } = null!;
        [Inject]
        IJSRuntime _js { get; set; } = null!;

        [Inject]
        AuthorizeApi authorizeApi { get; set; } = null!;

        /// <summary>
        /// The interval is 5 * 1000 ms, so the payment state is polled every five seconds.
        /// </summary>
        System.Timers.Timer? timer = new System.Timers.Timer(5 * 1000);


        public string sign { get; set; } = "";
        public string returnUrl { get; set; } = "";

        /// <summary>
        /// Set only when the payment is confirmed as paid.
        /// </summary>
        private DtoOrderCanPayResponse result;

        protected override Task OnParametersSetAsync()
        {
            sign = _navManager.QueryString("sign");
            // The returnUrl query value is prefixed with a slash, so leading slashes of its own are
            // dropped and it stays a path of this app; an absent value gives the root path.
            returnUrl = "/" + _navManager.QueryString("returnUrl")?.TrimStart('/', '\\');
            // Starting an already running timer keeps it running, so repeated parameter sets do
            // not add timers.
            timer.Start();
            return base.OnParametersSetAsync();
        }

        /// <summary>
        /// The handler is added once, so each tick queries payment once however often the
        /// parameters are set.
        /// </summary>
        protected override void OnInitialized() => timer!.Elapsed += async (object? sender, System.Timers.ElapsedEventArgs eventArgs) => await mRefreshPayState();

        private async Task mRefreshPayState()
        {
            // Elapsed fires on a thread-pool thread. InvokeAsync runs the query and the navigation
            // on the component's dispatcher.
            await InvokeAsync(async () =>
            {
                var res = await _orderApi.OrderCanPay(this.id, this.applyId);
                // A failed call or any state other than paid changes nothing, and the timer keeps
                // polling.
                if (res.Success)
                {
                    if (res.Dto != null && res.Dto.PaidState == EnumPaidState.已支付)
                    {
                        result = res.Dto;
                        timer?.Stop();                     
                        await _popSvc.ShowToast("支付已成功，现为您跳转到订单详情页面");
                        mReturnPage();
                    }

                }
            });
        }

        /// <summary>
        /// Replacing the history entry keeps the back button from returning to this polling page.
        /// </summary>
        private void mReturnPage() => _navManager.NavigateTo(returnUrl, new NavigationOptions() { ReplaceHistoryEntry = true });
        public void Dispose()
        {
            if (timer is not null)
                timer.Dispose();
        }
    }
}
