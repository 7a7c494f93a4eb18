/*
 * Starts payment for an order from a button. It loads the order detail and turns it into the list
 * of payable requests. When an ApplyId is given, or no list could be loaded, it navigates straight
 * to the pay route. Otherwise it opens a bottom sheet where the user picks a request and confirms.
 * Both routes fetch a server sign and pass the current page, URL-encoded, as returnUrl. A
 * location-changing handler is registered after the first render and released in Dispose.
 */
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Libraries;
using SyveNo.Libraries.Extensions;
using MiroNex.Order;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Web;

namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public partial class BtnToPay : ComponentBase, IDisposable
    {
        [Inject] OrderApi _orderApi { get; set; } = null!;
        [Inject] NavigationManager _navManager { get; set; } = null!;
        [Inject] IPopupService _popSvc { get; set; } = null!;
        [Inject] ClientApi.Basic.AuthorizeApi _authorizeApi { get; set; } = null!;

        [Parameter]
        public Guid OrderId { get; set; }
        [Parameter]
        public Guid? ApplyId { get; set; }

        /// <summary>
        /// Filled only after a load that yields at least one payable request.
        /// </summary>
        public string OrderNo { get; set; } = "";
        public List<ModelFlightGoToPayOneApply> applyOptions { get; set; } = [];
        /// <summary>
        /// Set by mClickOption and read by mGoPayDoubleCheck. mGoPay clears it when a reload no
        /// longer offers that request.
        /// </summary>
        public Guid? CheckedApplyId { get; set; }

        private async Task mGoPay()
        {
            // The loading indicator starts outside the try, and the finally stops it. This way
            // every early return and any thrown exception still close it.
            _popSvc.StartLoading();
            // The current path relative to the base URI is encoded so its own ?, & and =
            // characters stay inside returnUrl. For example, flight/order?id=1 becomes
            // flight%2forder%3fid%3d1.
            var url = HttpUtility.UrlEncode(_navManager.ToBaseRelativePath(_navManager.Uri));
            try
            {
                {
                    //载入订单下的申请信息
                    var res = await _orderApi.GetOrderDetail(OrderId);
                    if (res?.Success == true && res.Dto != null)
                    {
                        applyOptions = res.Dto.ToGoToPayApplysModel();
                        if (applyOptions.Count == 0)
                        {
                            await _popSvc.ShowToast("未查询到可支付的申请");
                            return;
                        }
                        else
                        {
                            OrderNo = res.Dto.OrderNo;
                        }
                        // Keeps an earlier pick only if it still appears among the freshly loaded
                        // requests.
                        if (CheckedApplyId != null)
                        {
                            if (!applyOptions.Any(q => q.Id == CheckedApplyId))
                                CheckedApplyId = null;
                        }
                    }
                    else if (ApplyId == null)
                    {
                        // Without a loaded order there is no request to choose or pay.
                        await _popSvc.ShowToast(res?.Message ?? "", AlertTypes.Warning);
                        return;
                    }
                    // Reached with an empty list only when the detail call failed or returned no
                    // Dto while ApplyId is set, since an empty successful load already returned.
                    // With ApplyId set, the sheet is skipped and that request is paid directly.
                    if (applyOptions.Count == 0 || ApplyId != null)
                    {
                        //前往支付页面
                        var signRes = await _authorizeApi.GetTokenSign();
                        // If the sign request fails there is no return, so control falls through
                        // and opens the selection sheet instead.
                        if (signRes.Success)
                        {
                            var sign = signRes.Dto ?? "";
                            _navManager.NavigateTo($"/pay/{OrderId}/{ApplyId}?sign={sign}&returnUrl={url}");
                            return;
                        }
                    }
                    //选择申请--弹出对话框,让用户选择一个申请,否跳转前往
                    bottomSheet = true;
                }
            }
            finally
            {
                _popSvc.StopLoading();
            }
        }

        //BottomSheet
        bool bottomSheet = false;
        private async Task mGoPayDoubleCheck()
        {
            // Confirming without a pick only shows a warning and leaves the sheet as it is.
            if (CheckedApplyId == null)
            {
                await _popSvc.ShowToast("请先选择待支付的申请", AlertTypes.Warning);
                return;
            }
            var url = HttpUtility.UrlEncode(_navManager.ToBaseRelativePath(_navManager.Uri));

            //向服务端请求一个签名
            var signRes = await _authorizeApi.GetTokenSign();

            // On a failed sign nothing navigates and no message is shown.
            if (signRes.Success)
            {
                var sign = signRes.Dto ?? "";
                _navManager.NavigateTo($"/pay/{OrderId}/{CheckedApplyId}?sign={sign}&returnUrl={url}");
            }
        }

        private void mClickOption(Guid applyId)
        {
            CheckedApplyId = applyId;
        }

        //路由匹配
        private IDisposable? registration;
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Registered once, on the first render only. The handler returns a completed task,
                // so each navigation goes ahead.
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// The registration is null if the component never rendered, hence the null-conditional
        /// call.
        /// </summary>
        public void Dispose()
        {
            //释放
            registration?.Dispose();
        }
    }
}
