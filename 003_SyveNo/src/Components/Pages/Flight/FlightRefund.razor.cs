/*
 * Blazor page for submitting a flight refund request, working on the tickets held in the shared
 * FlightStateContainer. On initialization it re-renders on every container change, loads the
 * user's info and fetches over-standard reason options, but only when a checked ticket has
 * over-standard entries. Dispose removes the change subscription added at start-up.
 */
using BlazorComponent;
using ClientApi.Config;
using ClientApi.Order;
using SyveNo.Components.Pages.Flight.Com;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Common;

namespace SyveNo.Components.Pages.Flight
{
    [Authorize]
    public partial class FlightRefund : IDisposable
    {
 
        /// <summary>
        /// Stays null until OnInitializedAsync has loaded it, so ConfirmRefund checks it before
        /// going on.
        /// </summary>
        ModelUserInfo userInfo;
        private bool btnSubmitDisabled = false;
        private bool fareBottomSheet;
        ComFareRulesBottomSheet refComFareRulesBottomSheet;

        [Inject] SignApi _signApi { get; set; }
        [Inject] BasicConfigApi _basicConfigApi { get; set; }
        [Inject] UserService _userSvc { get; set; }
        [Inject] ApprovalApi _approvalApi { get; set; }
        [Inject] IPopupService _popSvc { get; set; }
        [Inject] FlightStateContainer flightState { get; set; }
        [Inject] IJSRuntime _js { get; set; }
        ModelFlightExchangeApply form = new ModelFlightExchangeApply();

        protected override void OnInitialized()
        {
            StatusBarHelper.SetTransBar();
            // The container keeps this handler until Dispose removes it, so the two lines must
            // stay paired.
            flightState.OnChange += StateHasChanged;
   
        }
   
        protected async override Task OnInitializedAsync()
        {
            userInfo = await _userSvc.GetUserInfo(false);
            // With tickets holding 0 and 2 over-standard entries, Any is true and the reasons are
            // requested; with none, no request is made.
            if (flightState.RefundRq.CheckedTickets.Any(q=>q.OverStandards.Count>0))
            {
                var resReasons = await _basicConfigApi.GetBasicConfigKV("jpwbyy");
                if (resReasons.Success)
                {
                    form.OverStandardReasonOptions = resReasons.Dto?.Select(q => new ModelSelectOption<string>
                    {
                        Value = q.Value,
                        Title = q.Value
                    }).ToList();
                    // A null Dto makes the Select result null, so this gives an empty list
                    // instead; a failed response leaves the options untouched.
                    form.OverStandardReasonOptions ??= new ();
                }
             
            }


        }
    

        /// <summary>
        /// 总价
        /// </summary>
        private decimal total
        {
            get
            {
                return 0;   
            }
        }
        /// <summary>
        /// 提交退票
        /// </summary>
        async Task ConfirmRefund()
        {
            // OnInitializedAsync may not have finished, or may have returned no user.
            if (userInfo == null)
            {
                await _popSvc.ShowToast("无登录信息无法申请改签");
                return;
            }
            await _popSvc.ConfirmAsync("确认退票申请", "退票费用为预计费用，实际费用以航司审核为准。", AlertTypes.Warning);
         
        }





        public void Dispose()
        {
            flightState.OnChange -= StateHasChanged;
        }



    }
}
