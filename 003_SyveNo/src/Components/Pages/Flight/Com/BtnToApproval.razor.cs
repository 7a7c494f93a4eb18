/*
 * A Blazor component that draws a "送审" button and two bottom sheets, building all of its markup by
 * hand in BuildRenderTree. Clicking the button runs Show, which loads the order and turns it into
 * apply options in applyOptions. Show then either opens the selection sheet or goes straight to
 * ShowApprovalRule. ShowApprovalRule fetches the approver rule for the chosen apply and opens the
 * confirmation sheet, whose button runs ConfirmToApproval to create the approval order and then
 * invoke FinishDo. The fields CheckedApplyId, applyOptions, applysBottomSheet, ruleBottomSheet and
 * approverRule carry state between these steps. A navigation handler, registered after the first
 * render, closes any open sheet instead of letting the page navigate.
 */
using BlazorComponent;
using ClientApi.Basic;
using ClientApi.Order;
using MiroNex.Order;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Libraries;
using SyveNo.Services;
using SyveNo.Libraries.Extensions;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
using static Shares.Dtos.Client.GetApproverRuleRes;

namespace SyveNo.Components.Pages.Flight.Com
{
    /// <summary>
    /// 订单去送审按钮
    /// 1. UI
    /// 2. 如果有多个ApplyID，弹出选择窗口，让用户选择
    ///     如果只有一个ApplyID，待选模块移除，直接发起审批
    /// 
    /// 需要         订单id，OrderId
    /// 可以不需要   申请单id，ApplyId
    /// </summary>
    [Authorize]
    public class BtnToApproval : ComponentBase, IDisposable
    {
        /// <summary>
        /// The framework injects these dependencies, and none of them is used while rendering.
        /// _navManager is used once after the first render, and the user, order, approval and popup
        /// services are called from the click handlers.
        /// </summary>
        [Inject]
        private UserService _userSvc { get; set; }
        [Inject]
        private ApprovalApi _approvalApi { get; set; }
        [Inject]
        private MiroNex.Order.OrderApi _orderApi { get; set; }
        [Inject]
        private NavigationManager _navManager { get; set; }
        [Inject]
        private IPopupService _popSvc { get; set; }
        [Inject]
        private AuthorizeApi _authorizeApi { get; set; }

        /// <summary>
        /// The sequence numbers are fixed literals, and Blazor's diffing matches frames by the
        /// number at each call site across renders. New frames should take unused numbers rather
        /// than shifting existing ones, or the diff may rebuild or mismatch parts of the sheets.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early drops both sheets together with the button. Once a submission
            // succeeds and this flag is set, the component renders nothing at all.
            if (hideApprovalButton) {
                return;
            }

            builder.OpenComponent<MButton>(0);
            builder.AddComponentParameter(1, "Color", "teal");
            builder.AddComponentParameter(2, "Rounded", true);
            builder.AddComponentParameter(3, "Dark", true);
            builder.AddComponentParameter(4, "Class", "mx-1");
            builder.AddComponentParameter(5, "Depressed", true);
            // The whole flow starts here: Show loads the order and decides which sheet, if any, to
            // open.
            builder.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Show));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(8, "送审")));
            builder.CloseComponent();

            #region 选择申请
            builder.OpenComponent<MBottomSheet>(9);
            // Value and ValueChanged bind the sheet's open state to applysBottomSheet in both
            // directions. A sheet closed by the user's own gesture therefore clears the flag too,
            // and OnLocationChanging reads that flag.
            builder.AddComponentParameter(10, "Value", applysBottomSheet);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { applysBottomSheet = v; }));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(sheet => {
                sheet.OpenElement(13, "div");
                sheet.AddAttribute(14, "class", "BottomSheetBox");
                sheet.AddAttribute(15, "style", "background:#e9eaee;");

                sheet.OpenComponent<MToolbar>(16);
                sheet.AddComponentParameter(17, "Dense", true);
                sheet.AddComponentParameter(18, "Elevation", (StringNumber)0);
                sheet.AddAttribute(19, "ChildContent", (RenderFragment)(bar => {
                    bar.OpenComponent<MToolbarTitle>(20);
                    bar.AddAttribute(21, "ChildContent", (RenderFragment)(t => t.AddMarkupContent(22, "选择待审批的申请")));
                    bar.CloseComponent();
                    bar.OpenComponent<MSpacer>(24);
                    bar.CloseComponent();
                    bar.OpenComponent<MButton>(26);
                    bar.AddComponentParameter(27, "Icon", true);
                    // The close button only clears the open flag and leaves CheckedApplyId as it
                    // is, so the selection is still there if the sheet is opened again.
                    bar.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { applysBottomSheet = false; }));
                    bar.AddAttribute(29, "ChildContent", (RenderFragment)(btn => {
                        btn.OpenComponent<MIcon>(30);
                        btn.AddAttribute(31, "ChildContent", (RenderFragment)(icon => icon.AddContent(32, "mdi-close-circle")));
                        btn.CloseComponent();
                    }));
                    bar.CloseComponent();
                }));
                sheet.CloseComponent();

                sheet.OpenElement(34, "div");
                sheet.AddAttribute(35, "class", "content");
                sheet.OpenComponent<MContainer>(36);
                sheet.AddAttribute(37, "ChildContent", (RenderFragment)(list => {
                    list.OpenElement(38, "div");
                    list.AddAttribute(39, "class", "WaitRefundOrExchangeCard");
                    // Each apply option becomes one clickable card. Because the callback is
                    // created with this as receiver, a click re-renders the component and the
                    // check icon moves to the clicked card.
                    foreach (var apply in applyOptions) {
                        list.OpenElement(40, "div");
                        list.AddAttribute(41, "class", "one oneTicket");
                        // The lambda captures the foreach variable apply, which is fresh on each
                        // iteration in C#, so each card passes its own Id.
                        list.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mClickOption(apply.Id)));

                        list.OpenElement(43, "div");
                        list.AddContent(44, apply.Type);
                        list.AddMarkupContent(45, "申请： ");
                        // Refund applies show the order number that Show stored in OrderNo; every
                        // other type shows the apply's own NO.
                        list.AddContent(46, apply.Type == EnumTicketApplyType.退票 ? OrderNo : apply.NO);
                        list.AddMarkupContent(47, "<br>");
                        list.OpenElement(48, "span");
                        list.AddAttribute(49, "class", "ticketNo");
                        list.AddContent(50, apply.Passengers);
                        list.CloseElement();
                        list.AddMarkupContent(51, "<br>");
                        list.OpenElement(52, "span");
                        list.AddAttribute(53, "class", "ticketNo");
                        foreach (var trip in apply.Trips) {
                            list.OpenElement(54, "span");
                            // Each trip line prints the departure date, the city pair and the
                            // takeoff time. A departure on 5 March at 08:30 prints "03月05日" at the
                            // start and "08:30" before " 起飞". If Extended is null, the city names
                            // render as nothing.
                            list.AddContent(55, trip.DepartureTime.ToString("MM月dd日"));
                            list.AddContent(56, "  ");
                            list.AddContent(57, trip.Extended?.DepartureCityName);
                            list.AddContent(58, " - ");
                            list.AddContent(59, trip.Extended?.ArrivalCityName);
                            list.AddContent(60, " ");
                            list.AddContent(61, trip.DepartureTime.ToString("HH:mm"));
                            list.AddMarkupContent(62, " 起飞\r\n");
                            list.CloseElement();
                            list.AddMarkupContent(63, "\r\n<br>");
                        }
                        list.CloseElement();
                        list.OpenElement(65, "span");
                        list.AddAttribute(66, "class", "price");
                        list.AddMarkupContent(67, "￥");
                        list.AddContent(68, apply.UnPaidAmount);
                        list.CloseElement();
                        list.CloseElement();

                        list.OpenElement(70, "div");
                        // Only the card whose Id equals CheckedApplyId gets the filled primary
                        // check; every other card gets a grey outline.
                        if (CheckedApplyId != null && CheckedApplyId == apply.Id) {
                            list.OpenComponent<MIcon>(75);
                            list.AddComponentParameter(76, "Color", "primary");
                            list.AddAttribute(77, "ChildContent", (RenderFragment)(icon => icon.AddContent(78, "mdi-check-circle")));
                            list.CloseComponent();
                        }
                        else {
                            list.OpenComponent<MIcon>(71);
                            list.AddComponentParameter(72, "Color", "grey lighten-1");
                            list.AddAttribute(73, "ChildContent", (RenderFragment)(icon => icon.AddContent(74, "mdi-circle-outline")));
                            list.CloseComponent();
                        }
                        list.CloseElement();
                        list.CloseElement();
                    }
                    list.CloseElement();
                    list.AddMarkupContent(80, "<div style=\"text-align:center; font-size:10px; color:#bbb; padding:10px 0;\">每次仅能送审单个申请</div>");
                }));
                sheet.CloseComponent();
                sheet.CloseElement();

                sheet.OpenComponent<MFooter>(82);
                sheet.AddAttribute(83, "ChildContent", (RenderFragment)(footer => {
                    footer.OpenComponent<MButton>(84);
                    footer.AddComponentParameter(85, "Rounded", true);
                    footer.AddComponentParameter(86, "Block", true);
                    footer.AddComponentParameter(87, "Dark", true);
                    footer.AddComponentParameter(88, "Color", "teal");
                    footer.AddComponentParameter(89, "Elevation", (StringNumber)0);
                    footer.AddComponentParameter(90, "Class", "my-2");
                    // This button leads to ShowApprovalRule, which refuses with a toast when no
                    // card has been chosen.
                    footer.AddComponentParameter(91, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowApprovalRule));
                    footer.AddAttribute(92, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(93, "送审")));
                    footer.CloseComponent();
                }));
                sheet.CloseComponent();
                sheet.CloseElement();
            }));
            builder.CloseComponent();
            #endregion

            #region 送审确认
            builder.OpenComponent<MBottomSheet>(94);
            // The confirmation sheet is bound to ruleBottomSheet the same two-way way as the
            // selection sheet.
            builder.AddComponentParameter(95, "Value", ruleBottomSheet);
            builder.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { ruleBottomSheet = v; }));
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(sheet => {
                sheet.OpenElement(98, "div");
                sheet.AddAttribute(99, "class", "BottomSheetBox");
                sheet.AddAttribute(100, "style", "background:#e9eaee;");

                sheet.OpenComponent<MToolbar>(101);
                sheet.AddComponentParameter(102, "Dense", true);
                sheet.AddComponentParameter(103, "Elevation", (StringNumber)0);
                sheet.AddAttribute(104, "ChildContent", (RenderFragment)(bar => {
                    bar.OpenComponent<MToolbarTitle>(105);
                    bar.AddAttribute(106, "ChildContent", (RenderFragment)(t => t.AddMarkupContent(107, "<b>送审确认</b>")));
                    bar.CloseComponent();
                    bar.OpenComponent<MSpacer>(109);
                    bar.CloseComponent();
                    bar.OpenComponent<MButton>(111);
                    bar.AddComponentParameter(112, "Icon", true);
                    bar.AddComponentParameter(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ruleBottomSheet = false; }));
                    bar.AddAttribute(114, "ChildContent", (RenderFragment)(btn => {
                        btn.OpenComponent<MIcon>(115);
                        btn.AddAttribute(116, "ChildContent", (RenderFragment)(icon => icon.AddContent(117, "mdi-close-circle")));
                        btn.CloseComponent();
                    }));
                    bar.CloseComponent();
                }));
                sheet.CloseComponent();

                sheet.OpenElement(119, "div");
                sheet.AddAttribute(120, "class", "content");
                sheet.OpenComponent<MContainer>(121);
                sheet.AddAttribute(122, "ChildContent", (RenderFragment)(rule => {
                    // Until a rule has been fetched, the container stays empty.
                    if (approverRule == null) {
                        return;
                    }
                    rule.OpenElement(123, "div");
                    rule.AddAttribute(124, "class", "WaitRefundOrExchangeCard");
                    // Three outcomes. If approval is needed and approvers exist, one block is
                    // shown per level in ascending Sort. If approval is needed but the list is
                    // empty, a not-found note is shown. If no approval is needed, a notice says
                    // so.
                    if (approverRule.IsNeedApproval) {
                        if (approverRule.ApproverList.Count > 0) {
                            foreach (GetApproverRuleResApprover approver in approverRule.ApproverList.OrderBy(q => q.Sort).ToList()) {
                                rule.OpenElement(125, "div");
                                rule.AddAttribute(126, "class", "one");
                                rule.OpenElement(127, "b");
                                rule.AddMarkupContent(128, "第");
                                rule.AddContent(129, approver.Sort);
                                rule.AddMarkupContent(130, "级审批人");
                                rule.CloseElement();
                                rule.AddMarkupContent(131, "<br>");
                                // All user names of a level are joined with "、", so users A and B
                                // show as "A、B". "会签" is appended when that approver entry's
                                // IsNeedApproval is true.
                                rule.AddContent(132, string.Join("、", approver.UserInfoList.Select(q => q.UserName).ToList()));
                                rule.AddContent(133, " ");
                                rule.AddContent(134, approver.IsNeedApproval ? "会签" : "");
                                rule.CloseElement();
                            }
                        }
                        else {
                            rule.AddMarkupContent(135, "<div class=\"one\">未检索到审批流数据</div>");
                        }
                    }
                    else {
                        rule.AddMarkupContent(136, "<div class=\"one\">您的账号无需审批</div>");
                    }
                    rule.CloseElement();
                }));
                sheet.CloseComponent();
                sheet.CloseElement();

                sheet.OpenComponent<MFooter>(138);
                sheet.AddAttribute(139, "ChildContent", (RenderFragment)(footer => {
                    footer.OpenComponent<MButton>(140);
                    footer.AddComponentParameter(141, "Rounded", true);
                    footer.AddComponentParameter(142, "Block", true);
                    footer.AddComponentParameter(143, "Dark", true);
                    footer.AddComponentParameter(144, "Color", "teal");
                    footer.AddComponentParameter(145, "Elevation", (StringNumber)0);
                    footer.AddComponentParameter(146, "Class", "my-2");
                    footer.AddComponentParameter(147, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmToApproval));
                    // Confirming is blocked when no rule is loaded or the rule says no approval is
                    // needed, so ConfirmToApproval can only run for accounts that need approval.
                    footer.AddComponentParameter(148, "Disabled", approverRule == null || !approverRule.IsNeedApproval);
                    footer.AddAttribute(149, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(150, "确认送审")));
                    footer.CloseComponent();
                }));
                sheet.CloseComponent();
                sheet.CloseElement();
            }));
            builder.CloseComponent();
            #endregion
        }

        #region
        [Parameter]
        public EventCallback FinishDo { get; set; } //完成回调

        [Parameter]
        public Guid OrderId { get; set; }
        [Parameter]
        public Guid? ApplyId { get; set; }
        /// <summary>
        /// CheckedApplyId is not a parameter. It is set from ApplyId in Show and by card clicks,
        /// and both ShowApprovalRule and ConfirmToApproval rely on it.
        /// </summary>
        public Guid? CheckedApplyId { get; set; }
        /// <summary>
        /// The loading indicator covers the whole order fetch and is stopped in finally even if the
        /// call throws. A null response, a failed response or a null Dto ends quietly with no sheet
        /// opened.
        /// </summary>
        async Task Show()
        {
            _popSvc.StartLoading();
            try {
                var resOrder = await _orderApi.GetOrderDetail(OrderId);
                if (resOrder != null) {
                    if (resOrder.Success) {
                        if (resOrder.Dto != null) {
                            // applyOptions is replaced on every click. An empty list stops here
                            // with a toast, before OrderNo is set or any sheet opens.
                            applyOptions = resOrder.Dto!.ToGoToApprovalApplysModel();
                            if (applyOptions.Count == 0) {
                                await _popSvc.ShowToast("未查询到待审批的申请", AlertTypes.None);
                                return;
                            }

                            #region 处理是从申请单去送审的情况
                            OrderNo = resOrder.Dto.OrderNo;
                            // A given ApplyId preselects that apply. A selection that is not among
                            // the freshly loaded options is then cleared, so the later Find calls
                            // do not search for an Id that is gone.
                            if (ApplyId != null) {
                                CheckedApplyId = ApplyId;
                            }
                            if (CheckedApplyId != null && !applyOptions.Any(q => q.Id == CheckedApplyId)) {
                                CheckedApplyId = null;
                            }
                            // The selection sheet is skipped only when ApplyId is set, there is
                            // exactly one option, and that option is ApplyId. For example,
                            // ApplyId=X with options [X] goes straight to the rule. Options [X, Y]
                            // open the sheet with X already checked.
                            if (ApplyId != null && applyOptions.Count == 1 && applyOptions!.FirstOrDefault()!.Id == ApplyId) {
                                await ShowApprovalRule();
                            }
                            else {
                                applysBottomSheet = true;
                            }
                            #endregion
                        }
                    }
                }
            }
            finally {
                _popSvc.StopLoading();
            }
        }
        /// <summary>
        /// While either sheet is open, a navigation attempt such as the back button closes both
        /// sheets and is cancelled; a later navigation with no sheet open goes through.
        /// StateHasChanged is needed because this handler is not an EventCallback, so no re-render
        /// follows on its own.
        /// </summary>
        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            if (applysBottomSheet || ruleBottomSheet) {
                applysBottomSheet = false;
                ruleBottomSheet = false;
                context.PreventNavigation();
                StateHasChanged();
            }
            return ValueTask.CompletedTask;
        }
        /// <summary>
        /// This only records the choice; the re-render comes from the EventCallback that calls it.
        /// </summary>
        void mClickOption(Guid applyId)
        {
            CheckedApplyId = applyId;
        }
        //从申请列表发起审批
        public string OrderNo { get; set; } = "";
        public List<ModelFlightGoToPayOneApply> applyOptions { get; set; } = [];
        private bool applysBottomSheet = false; //订单-改签、退款、申请世界 信息的bottomsheet
        #endregion
        #region 直接送审模式
        /// <summary>
        /// Nothing in this component resets this flag, so after one successful submission the
        /// button and sheets stay hidden for the component's lifetime.
        /// </summary>
        public bool hideApprovalButton = false;
        private bool ruleBottomSheet = false; //送审确认
        private GetApproverRuleRes? approverRule = null;
        /// <summary>
        /// This runs from the selection sheet's footer or directly from Show. It maps the chosen
        /// apply's type to an approval order type and requests the rule for the user's current
        /// organization. On success it stores the Dto and opens the confirmation sheet, while the
        /// selection sheet's flag stays set. Any exception is turned into a generic toast, and
        /// loading always stops.
        /// </summary>
        private async Task ShowApprovalRule()
        {
            if (CheckedApplyId == null) {
                await _popSvc.ShowToast("请先选择待送审的申请", AlertTypes.None);
                return;
            }
            _popSvc.StartLoading();
            try {
                var user = await _userSvc.GetUserInfo();
                var checkedApply = applyOptions.Find(q => q.Id == CheckedApplyId);
                // Only 退票, 改签 and 线下操作 have an approval type; any other type yields null and a
                // toast. ConfirmToApproval repeats this same mapping, so both places must change
                // together.
                var type = checkedApply.Type switch {
                    EnumTicketApplyType.退票 => EnumApprovalOrderType.国内机票退票,
                    EnumTicketApplyType.改签 => EnumApprovalOrderType.国内机票改签,
                    EnumTicketApplyType.线下操作 => EnumApprovalOrderType.国内机票线下操作,
                    _ => null as EnumApprovalOrderType?
                };
                if (type == null) {
                    await _popSvc.ShowToast("错误的审批类型，请联系管理员", AlertTypes.None);
                    return;
                }
                var resRule = await _approvalApi.GetApproverRule(type.Value, user.CurrentOrganization.Id);
                if (resRule.Success) {
                    approverRule = resRule.Dto;
                    ruleBottomSheet = true;
                }
                else {
                    await _popSvc.ShowToast(resRule.Message, AlertTypes.None);
                }
            }
            catch {
                await _popSvc.ShowToast("出错了，请稍后再试", AlertTypes.None);
            }
            finally {
                _popSvc.StopLoading();
            }
        }
        /// <summary>
        /// The guard and the type mapping are repeated here because approverRule does not keep the
        /// chosen type, and the selection could change after the rule was loaded.
        /// </summary>
        private async Task ConfirmToApproval()
        {

            if (CheckedApplyId == null) {
                await _popSvc.ShowToast("请先选择待送审的申请", AlertTypes.None);
                return;
            }
            _popSvc.StartLoading();
            try {
                var user = await _userSvc.GetUserInfo();
                var checkedApply = applyOptions.Find(q => q.Id == CheckedApplyId);
                var type = checkedApply.Type switch {
                    EnumTicketApplyType.退票 => EnumApprovalOrderType.国内机票退票,
                    EnumTicketApplyType.改签 => EnumApprovalOrderType.国内机票改签,
                    EnumTicketApplyType.线下操作 => EnumApprovalOrderType.国内机票线下操作,
                    _ => null as EnumApprovalOrderType?
                };
                if (type == null) {
                    await _popSvc.ShowToast("错误的审批类型，请联系管理员", AlertTypes.None);
                    return;
                }
                // Key holds the order id, while the apply id goes as the single entry of
                // Extended.ApplicationIdList, matching "one apply per submission". ExpiredTime
                // comes from the apply's HoldTime. For user U with trips A to B and B to C on a 改签
                // apply, Title becomes "U发起的A-B、B-C的改签申请".
                var approvalOrder = new DtoCreateApprovalOrder {
                    Type = type!.Value,
                    ExpiredTime = checkedApply!.HoldTime,
                    Key = OrderId,
                    Title = user.Name + "发起的" + string.Join("、", checkedApply.Trips.Select(q => q.Extended?.DepartureCityName + "-" + q.Extended?.ArrivalCityName).ToList()) + "的" + checkedApply.Type + "申请",
                    UserOrganizationId = user.CurrentOrganization.Id,
                    Extended = new ApprovalOrderExtended {
                        ApplicationIdList = [checkedApply.Id],
                    },
                };
                var createRes = await _approvalApi.CreateApprovalOrder(approvalOrder);
                // A null response counts as a failure, and its message falls back to a generic
                // text.
                if (createRes?.Success == true) {
                    // The sheets close and the button hides first. The loading indicator stays on
                    // through the 5-second delay, because StopLoading runs only in finally. After
                    // the delay FinishDo runs, and then the success toast is shown.
                    ruleBottomSheet = false;
                    applysBottomSheet = false;
                    hideApprovalButton = true;
                    await Task.Delay(5000);
                    await this.FinishDo.InvokeAsync();
                    await _popSvc.ShowToast("送审成功");
                }
                else {
                    await _popSvc.ShowToast(createRes?.Message ?? "未知原因，请稍后再试", AlertTypes.None);
                }

            }
            catch {
                await _popSvc.ShowToast("未知原因，送审失败，请联系管理员", AlertTypes.None);
            }
            finally {
                _popSvc.StopLoading();
            }
        }
        #endregion

        #region
        //弹窗位置的变动
        IDisposable? registration = null;
        /// <summary>
        /// Registering only on the first render attaches the navigation handler once per component
        /// instance, not once per re-render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender) {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        /// <summary>
        /// Disposing the registration detaches OnLocationChanging, so a removed component no longer
        /// closes sheets or cancels navigation.
        /// </summary>
        public void Dispose()
        {
            registration?.Dispose();
        }
        #endregion
    }
}
