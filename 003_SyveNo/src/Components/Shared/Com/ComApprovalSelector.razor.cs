/*
 * Lets the user pick one approval record from a dialog and passes it to the parent through a
 * two-way Value binding. OnLoad fills the dialog list one page at a time. It asks the approval API
 * for records in the 已通过 state whose number matches the last submitted search, and mQuery resets
 * that paging. Clicking a row only stores TempValue. mOK commits it to Value, raises ValueChanged
 * and onSelectDone, and closes the dialog, while mClear empties Value and raises onClear. A
 * navigation handler, registered after the first render, closes an open dialog when the location
 * changes.
 */
using BlazorComponent;
using Commom;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Shares.Dtos.Client;
using Shares.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Routing;

namespace SyveNo.Components.Shared.Com
{
    [Authorize]

    public partial class ComApprovalSelector
    {
        private MContainer? _container;

        /// <summary>
        /// Open state of the selection dialog: mShow sets it, and mOK, OnLocationChanging and
        /// Dispose clear it.
        /// </summary>
        bool dialog = false;
        [Parameter]
        public DtoApproval? Value { get; set; }
        /// <summary>
        /// Pending choice inside the dialog. It reaches Value only through mOK, so closing the
        /// dialog any other way leaves the bound value as it was.
        /// </summary>
        public DtoApproval? TempValue { get; set; } 
        [Parameter]
        public EventCallback<DtoApproval?> ValueChanged { get; set; }
        [Parameter]
        public bool required { get; set; } = false;

        int queryIndexKey = 0;
        public string query { get; set; } = "";
        private MTextField<string> refQuery;
        /// <summary>
        /// Next page to request, starting at 1. It advances after each successful page that is not
        /// null, and mQuery resets it.
        /// </summary>
        private int pageNum = 1;
        private int onloadIndex = 0;

        public List<ApprovalModel> approvals { get; set; } = new List<ApprovalModel>();
        

        private MInfiniteScroll? _mInfiniteScroll;

        private IDisposable? registration;

        //滑动加载
        private async Task OnLoad(InfiniteScrollLoadEventArgs args)
        {
            onloadIndex++;

            try
            {
                var res = await _approvalApi.GetApprovalList(new DtoApprovalsReq
                {
                    State = EnumApprovalState.已通过,
                    PageNum = pageNum,
                    Number= tempQuery
                });
                // A failed response or a null list adds no rows and leaves pageNum and args.Status
                // unchanged.
                if (res.Success)
                {
                    var list = res.Dto.List;
                    if (list!= null)
                    {
                        pageNum++;
                        // A page shorter than 10 rows counts as the last one. For example, 7 rows
                        // set Empty and loading stops. Exactly 10 rows set Ok, so one more call is
                        // made, and if that call returns 0 rows it reports Empty.
                        if (list.Count < 10)
                        {
                            args.Status = InfiniteScrollLoadStatus.Empty;
                        }
                        else
                        {
                            args.Status = InfiniteScrollLoadStatus.Ok;
                        }

                        // Each DTO is copied field by field into an ApprovalModel. AddRange
                        // appends the rows, so rows from earlier pages stay in the list.
                        var newRes = list.Select(a => new ApprovalModel
                        {
                            ApprovalFlowSort = a.ApprovalFlowSort,
                            Budget = a.Budget,
                            CancelReason = a.CancelReason,
                            Category = a.Category,
                            CategoryId = a.CategoryId,
                            CityList = a.CityList,
                            CreateTime = a.CreateTime,
                            CreateUserCompanyCode = a.CreateUserCompanyCode,
                            CreateUserCompanyId = a.CreateUserCompanyId,
                            CreateUserCompanyName = a.CreateUserCompanyName,
                            CreateUserDepartmentId = a.CreateUserDepartmentId,
                            CreateUserDepartmentName = a.CreateUserDepartmentName,
                            CreateUserDepartmentCode = a.CreateUserDepartmentCode,
                            CreateUserId = a.CreateUserId,
                            CreateUserName = a.CreateUserName,
                            CreateUserUserName = a.CreateUserUserName,
                            EndTime = a.EndTime,
                            Id = a.Id,
                            ItineraryList = a.ItineraryList,
                            Matter = a.Matter,
                            Number = a.Number,
                            Remarks = a.Remarks,
                            StartTime = a.StartTime,
                            State = a.State,
                            Title = a.Title,
                            UserList = a.UserList,
                        }).ToList();

                        approvals.AddRange(newRes);
                    }  
                }
                
            }
            catch (Exception ex)
            {
                // pageNum is not advanced on an exception, so a retry requests the same page
                // again.
                Console.WriteLine(ex.Message);
                // The list shows its error and retry state.
                args.Status = InfiniteScrollLoadStatus.Error;
            }
            
        }

        /// <summary>
        /// Starts a new search by dropping the loaded rows, going back to page 1 and copying query
        /// into tempQuery.
        /// </summary>
        private void mQuery()
        {
            approvals.Clear();
            pageNum = 1;
            tempQuery = query;
            queryIndexKey++;
        }

        /// <summary>
        /// Snapshot of the search text that OnLoad sends. Editing query changes nothing until
        /// mQuery copies it here.
        /// </summary>
        private string tempQuery = "";

        [Inject] FlightStateContainer flightState { get; set; }
        [Inject] IPopupService _popSvc { get; set; }
        [Inject] ClientApi.Order.ApprovalApi _approvalApi { get; set; }
        [Inject] NavigationManager _navManager { get; set; }
        private void mCheck(ApprovalModel oneApproval)
        {
            TempValue = oneApproval;
        }

        private async Task mOK()
        {
            // The spinner is shown before the null check, so the early-return branch must hide it
            // as well.
            _popSvc.ShowProgressCircular();

            if (TempValue == null)
            {
                _popSvc.HideProgressCircular();
                await _popSvc.ShowToast("未选择申请单", AlertTypes.None);
                return;
            }
            // Value is set and ValueChanged raised before onSelectDone, so the parent already
            // holds the new selection when onSelectDone runs.
            Value = TempValue;
            await ValueChanged.InvokeAsync(Value);
            dialog = false;

            await onSelectDone.InvokeAsync();
            _popSvc.HideProgressCircular();
        }

        [Parameter]
        public EventCallback onSelectDone { get; set; }
        [Parameter]
        public EventCallback onClear { get; set; }
        private void mShow()
        {
            dialog = true;
        }

        private async Task mClear()
        {
            // ValueChanged receives null before onClear is raised.
            Value = null;
            await ValueChanged.InvokeAsync(Value);
            await onClear.InvokeAsync();
        }
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // The handler is registered only once, on the first render, and Dispose releases
                // the registration.
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        /// <summary>
        /// Runs only while the dialog is open, for example when the user presses back. It closes
        /// the dialog, and it cancels the navigation only when a non-blank token is stored in
        /// preferences. Otherwise the page change goes ahead. StateHasChanged is called because
        /// this handler is not a component event, so Blazor would not re-render the closed dialog
        /// by itself.
        /// </summary>
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {
            if (dialog)
            {
                dialog = false;
                if (!String.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)))
                {
                    context.PreventNavigation();
                }

                StateHasChanged();
            }
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Disposing the registration stops this component from handling navigation after it is
        /// gone.
        /// </summary>
        public void Dispose()
        {
            dialog = false;
            flightState.OnChange -= StateHasChanged;
            registration?.Dispose();
        }
    }
}
