/*
 * Blazor page component where a signed-in user submits a flight ticket exchange application. It
 * reads the checked tickets and the selected fares from the injected shared flight state. It
 * subscribes to that state's change event on init and unsubscribes in Dispose. Async init loads
 * the user and, when any checked ticket is over standard, loads the reason options into the form.
 * ConfirmExchange builds the request, settles whether approval is needed, asks for confirmation,
 * gets a sign, and then creates the apply with that sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BlazorComponent;
using SyveNo.Libraries;
using SyveNo.Models;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shares.Enums;

namespace SyveNo.Components.Pages.Flight
{
    public partial class FlightExchange
    {
        

        [Parameter]
        public Guid patch { get; set; }

        [Inject]
        MiroNex.Order.TicketApplyApi _applyApi { get; set; }

        [Inject]
        NavigationManager _navManager { get; set; }
        [Inject]
        ClientApi.Order.SignApi _signApi { get; set; }

        [Inject]
        ClientApi.Config.BasicConfigApi _basicConfigApi { get; set; }


        [Inject]
        Services.UserService _userSvc { get; set; }
        [Inject]
        ClientApi.Order.ApprovalApi _approvalApi { get; set; }

        [Inject]
        IPopupService _popSvc { get; set; }

        [Inject]
        State.FlightStateContainer flightState { get; set; }

        ModelUserInfo userInfo;
        [Inject]
        IJSRuntime _js { get; set; }

         
        bool btnSubmitDisabled = false;

        bool fareBottomSheet;
        /// <summary>
        /// Adds up, for each searched route, the selected fare's exchange amount plus its service
        /// fee, times the number of checked tickets. A missing fare counts as zero. For example,
        /// two routes at 300 + 20 each with 2 checked tickets give 320*2 + 320*2 = 1280.
        /// </summary>
        decimal total
        {
            get
            {
                decimal t = 0;
                flightState.SearchRss?.ForEach(rs =>
                {
                    t = t + ((rs.SelectedRouteAndFare?.SelectedFare?.ExchangeAmount ?? 0) + (rs.SelectedRouteAndFare?.SelectedFare?.ServiceFee ?? 0)) * flightState.ExchangeRq.CheckedTickets.Count;
                });
                return t;
            }
        }
        protected override void OnInitialized()
        {
            Libraries.StatusBarHelper.SetTransBar();
            // Re-renders whenever the shared state changes. The removal in Dispose is paired with
            // this line so the container stops calling back into this component once it is gone.
            flightState.OnChange += StateHasChanged;
        }
        protected override async Task OnInitializedAsync()
        {
            userInfo = await _userSvc.GetUserInfo();
            // Reason options are fetched only when at least one checked ticket has over-standard
            // entries, because only then must a reason be chosen.
            if (flightState.ExchangeRq.CheckedTickets.Any(q => q.OverStandards.Count > 0))
            {

                var resReasons = await _basicConfigApi.GetBasicConfigKV("jpwbyy");

                if (resReasons.Success)
                {
                    // A successful response with a null Dto yields an empty list. A failed
                    // response leaves the options unchanged.
                    form.OverStandardReasonOptions= resReasons.Dto?.Select(q=>new ModelSelectOption<string>
                    {
                        Value = q.Value,
                        Title = q.Value
                    }).ToList()??new List<ModelSelectOption<string>>();
                }


            }
        }
        ModelFlightExchangeApply form = new ModelFlightExchangeApply();
        async Task ConfirmExchange()
        {
            // userInfo is set in OnInitializedAsync, so submission stops here until that call has
            // finished with a user.
            if (userInfo == null)
            {
                await _popSvc.ShowToast("无登录信息无法申请改签");
                return;
            }
            // The request is built before the approval checks so that NeedApprove can be set on it
            // afterwards.
            var req = form.ToDto(userInfo, flightState);
            if (flightState.ExchangeRq.TravelMode == EnumTravelMode.因公)
            {
                var approvalRule = await _approvalApi.GetApproverRule(Shares.Enums.EnumApprovalOrderType.国内机票改签, userInfo.CurrentOrganization.Id);
                if (approvalRule == null)
                {
                    await _popSvc.ShowToast("未获取到审批信息");
                    return;
                }
                if (!approvalRule.Success)
                {
                    await _popSvc.ShowToast(approvalRule.Message);
                    return;
                }
                // Only an explicit false skips approval. A null Dto or a null flag falls through
                // to requiring approval.
                if (approvalRule.Dto?.IsNeedApproval == false)
                {
                    req.ApplyNumber.NeedApprove = false;
                }
                else
                {
                    req.ApplyNumber.NeedApprove = true;

                }
                // The over-standard reason is enforced only in the 因公 mode, only when the control
                // info says "required", and only when some checked ticket is over standard.
                if (flightState.ControlInfo.ViolationReasonControl == "required")
                {
                    if (flightState.ExchangeRq.CheckedTickets.Any(q => q.OverStandards.Count > 0) && string.IsNullOrWhiteSpace(form.OverStandardReasonValue))
                    {
                        await _popSvc.ShowToast("请先选择超标原因");
                        return;
                    }
                }
            }
            else
            {
                // Any other travel mode never asks for approval.
                req.ApplyNumber.NeedApprove = false;
            }


            if (await _popSvc.ConfirmAsync("确认改签申请", "改签费用为预计费用，实际费用以航司审核为准。航司审核费用完成后需要您完成支付后才能完成改期操作", AlertTypes.Warning))
            {
                // The sign must succeed and carry a Dto before the apply is created, because the
                // apply call takes both the request and the sign.
                var sign = await _signApi.CreateExchangeApplySign(req);
                if (sign.Success && sign.Dto != null)
                {
                    var resApply = await _applyApi.CreateTicketExchangeApply(req, sign.Dto);
                    if (resApply.Success)
                    {
                        // Opens the order details page with the new apply preselected. Passing
                        // false for forceLoad and replace keeps client-side routing and adds a
                        // history entry.
                        _navManager.NavigateTo($"/order-flight-details/{resApply.Dto.OrderId}?defaultApplyId={resApply.Dto.Id}&backType=home",false,false);
                    }
                    else
                    {
                        await _popSvc.ShowToast(resApply.Message, AlertTypes.Warning);
                    }
                }
                else
                {
                    await _popSvc.ShowToast(sign.Message, AlertTypes.Warning);
                }
            }
        }


        Com.ComFareRulesBottomSheet? refComFareRulesBottomSheet;
        public void Dispose()
        {
            flightState.OnChange -= StateHasChanged;
        }
    }
}
