/*
 * Shows the approval state of one approval order and a bottom sheet with its full approval flow. A
 * parent calls Init to load the order through ApprovalApi, and the hand-written BuildRenderTree
 * then draws a step card, a form row or plain text, depending on Dense and ApplyType. The
 * bottomSheet flag is shared state: clicks on the summary set it, and the sheet's close button,
 * its ValueChanged callback, a successful cancel and the navigation handler clear it. While the
 * order is 待审批, the sheet offers a cancel button that calls the API, waits, reloads through Init
 * and then raises FinishDo. After the first render, a location-changing handler is registered;
 * Dispose removes it.
 */
using BlazorComponent;
using ClientApi.Order;
using Commom;
using SyveNo.Components.Shared.Form;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares;
using Shares.Dtos.Client;
using Shares.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SyveNo.Components.Shared.Approval
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    public class ComApprovalSample : ComponentBase, IDisposable
    {

        /// <summary>
        /// Popup service used for the cancel confirmation dialog, the progress spinner and every
        /// toast in CancelApprovalOrder.
        /// </summary>
        [Inject]
        IPopupService _popSvc { get; set; }
        [Inject]
        NavigationManager _navManager { get; set; }
        [Inject]
        ApprovalApi approvalApi { get; set; }

        /// <summary>
        /// Only read when Dense is true; there, 出票 picks the clickable form-row layout and any
        /// other value picks plain text.
        /// </summary>
        [Parameter]
        public EnumTicketApplyType ApplyType { get; set; } = EnumTicketApplyType.出票;

        /// <summary>
        /// When false, the step card is drawn whatever ApplyType is.
        /// </summary>
        [Parameter]
        public bool Dense { get; set; } = false;

        /// <summary>
        /// Raised only after a successful cancel and its reload, so the parent can refresh its own
        /// data.
        /// </summary>
        [Parameter]
        public EventCallback FinishDo { get; set; }

        /// <summary>
        /// Stays null until Init gets a successful response; BuildRenderTree checks for null and
        /// draws nothing until then.
        /// </summary>
        public DtoApprovalOrderDetailRes approvalOrder = null!;
        /// <summary>
        /// Any combination of the three ids is passed straight to the API. On a failed response the
        /// current order and the screen are left as they were, so the first failed load keeps the
        /// component empty.
        /// </summary>
        public async Task Init(Guid? approvalOrderId = null, Guid? orderId = null, Guid? applyId = null)
        {
            var res = await approvalApi.GetApprovalOrder(approvalOrderId, orderId, applyId);
            if (res.Success)
            {
                approvalOrder = res.Dto;
                // Init is called from outside the render cycle, so a re-render is requested here
                // to show the loaded order.
                StateHasChanged();
            }
        }

        public int currentStep = 1;
        /// <summary>
        /// Open state of the bottom sheet; every layout and handler below reads or writes this one
        /// flag.
        /// </summary>
        bool bottomSheet = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning here also skips the bottom sheet, so nothing can be opened before an order
            // is loaded.
            if (approvalOrder == null)
            {
                return;
            }

            // There are three layouts. Not dense shows the step card. Dense with 出票 shows a form
            // row. Any other dense type shows plain text, which cannot open the sheet.
            if (!Dense)
            {
                builder.OpenComponent<MCard>(0);
                builder.AddAttribute(1, "Class", "SStemCard ");
                // Clicking anywhere on the card opens the sheet; the card does not need a handler
                // of its own to close it.
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = true; }));
                builder.AddAttribute(3, "Elevation", (StringNumber)0);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenElement(5, "div");
                    card.AddAttribute(6, "class", "SStep mt-2");
                    // Each RenderStep call gets its own outer sequence number, and the helper
                    // opens a region, so the helper's inner numbers can restart at 0 on every
                    // call.
                    RenderStep(card, 7, null, "primary", "mdi-account-supervisor-circle", "送审", true);
                    RenderStep(card, 8, "Divider Active", "primary", "mdi-alpha-a-circle", "审批中", true);
                    // At most one of these four branches runs, so the card shows two fixed steps
                    // plus at most one final step; a state outside these four leaves only the
                    // first two steps.
                    if (approvalOrder.State == EnumApprovalOrderState.待审批)
                    {
                        RenderStep(card, 9, "Divider", "grey", "mdi-alpha-w-circle", "待审批", false);
                    }
                    else if (approvalOrder.State == EnumApprovalOrderState.已取消)
                    {
                        RenderStep(card, 10, "Divider Active", "error", "mdi-cancel", "已取消", false);
                    }
                    else if (approvalOrder.State == EnumApprovalOrderState.已通过)
                    {
                        RenderStep(card, 11, "Divider Active", "green", "mdi-check-decagram", "已通过", false);
                    }
                    else if (approvalOrder.State == EnumApprovalOrderState.已拒绝)
                    {
                        RenderStep(card, 12, "Divider Active", "error", "mdi-close-circle", "已拒绝", false);
                    }
                    card.CloseElement();
                }));
                builder.CloseComponent();
            }
            else if (ApplyType == EnumTicketApplyType.出票)
            {
                builder.OpenComponent<SFormRow>(13);
                builder.AddAttribute(14, "label", "审批");
                builder.AddAttribute(15, "dense", (bool?)true);
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(17, "span");
                    row.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = true; }));
                    // The enum value is added as content, so its name is what appears on screen.
                    row.AddContent(19, approvalOrder.State);
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                // Fixed markup with no click handler, so in this layout the sheet can't be opened
                // from here.
                builder.AddMarkupContent(20, "<span>审批：</span>");
                builder.AddContent(21, approvalOrder.State);
                builder.AddMarkupContent(22, "<br>");
            }

            // The sheet is built in every layout, but it only shows while bottomSheet is true.
            builder.OpenComponent<MBottomSheet>(23);
            builder.AddAttribute(24, "Value", bottomSheet);
            // Two-way binding: when the sheet closes itself, this writes false back so the flag
            // and the sheet agree.
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { bottomSheet = value; }));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenElement(27, "div");
                sheet.AddAttribute(28, "class", "BottomSheetBox");
                sheet.AddAttribute(29, "style", "background:#fff;");

                sheet.OpenComponent<MToolbar>(30);
                sheet.AddAttribute(31, "Dense", true);
                sheet.AddAttribute(32, "Elevation", (StringNumber)0);
                sheet.AddAttribute(33, "ChildContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MToolbarTitle>(34);
                    toolbar.AddAttribute(35, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(36, "<b>审批单</b>")));
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MSpacer>(37);
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MButton>(38);
                    toolbar.AddAttribute(39, "Icon", true);
                    // The close button only clears the flag; the next render hides the sheet.
                    toolbar.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = false; }));
                    toolbar.AddAttribute(41, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenComponent<MIcon>(42);
                        button.AddAttribute(43, "ChildContent", (RenderFragment)(icon => icon.AddContent(44, "mdi-close-circle")));
                        button.CloseComponent();
                    }));
                    toolbar.CloseComponent();
                }));
                sheet.CloseComponent();

                sheet.OpenElement(45, "div");
                sheet.AddAttribute(46, "class", "content TextAlignRight");
                sheet.OpenComponent<MContainer>(47);
                sheet.AddAttribute(48, "ChildContent", (RenderFragment)(container =>
                {
                    // Title, Type and State are passed as objects and drawn with AddContent, so
                    // enum values show by their names.
                    RenderFormRow(container, 49, "标题", approvalOrder.Title);
                    RenderFormRow(container, 50, "类型", approvalOrder.Type);
                    RenderFormRow(container, 51, "状态", approvalOrder.State);

                    container.OpenComponent<SFormRow>(52);
                    container.AddAttribute(53, "label", "审批流");
                    container.AddAttribute(54, "dense", (bool?)true);
                    // This row has only a label and no content; the panels below hold the flow
                    // itself.
                    container.CloseComponent();

                    container.OpenComponent<MExpansionPanels>(55);
                    container.AddAttribute(56, "Class", "mt-2");
                    container.AddAttribute(57, "Flat", true);
                    container.AddAttribute(58, "ChildContent", (RenderFragment)(panels =>
                    {
                        // Levels are shown in ascending Sort order; for example, levels with Sort
                        // 2 and 1 render as 第 1 级审批 and then 第 2 级审批.
                        foreach (var oneLevel in approvalOrder.ResultList.OrderBy(q => q.Sort).ToList())
                        {
                            // Every level reuses sequence 59, so the renderer matches panels
                            // between renders by position in this list.
                            panels.OpenComponent<MExpansionPanel>(59);
                            panels.AddAttribute(60, "IsActive", false);
                            panels.AddAttribute(61, "ChildContent", (RenderFragment)(panel =>
                            {
                                panel.OpenComponent<MExpansionPanelHeader>(62);
                                panel.AddAttribute(63, "DisableIconRotate", true);
                                // The header fragment takes the panel's bool context but ignores
                                // it, so the title does not change when the panel opens.
                                panel.AddAttribute(64, "ChildContent", (RenderFragment<bool>)(context => header =>
                                {
                                    header.AddContent(65, $"第 {oneLevel.Sort} 级审批");
                                }));
                                panel.AddAttribute(66, "ActionsContent", (RenderFragment)(actions =>
                                {
                                    // A level's nullable IsPass drives three outcomes: null means
                                    // still open (grey text), true shows a green check and false
                                    // shows a red close icon.
                                    if (oneLevel.IsPass == null)
                                    {
                                        actions.AddMarkupContent(67, "<span style=\"color:#aaa\">待审批</span>");
                                    }
                                    else if (oneLevel.IsPass == true)
                                    {
                                        actions.OpenComponent<MIcon>(68);
                                        actions.AddAttribute(69, "Color", "green");
                                        actions.AddAttribute(70, "ChildContent", (RenderFragment)(icon => icon.AddContent(71, "mdi-check")));
                                        actions.CloseComponent();
                                    }
                                    else
                                    {
                                        actions.OpenComponent<MIcon>(72);
                                        actions.AddAttribute(73, "Color", "error");
                                        actions.AddAttribute(74, "ChildContent", (RenderFragment)(icon => icon.AddContent(75, "mdi-close-circle")));
                                        actions.CloseComponent();
                                    }
                                }));
                                panel.CloseComponent();

                                panel.OpenComponent<MExpansionPanelContent>(76);
                                panel.AddAttribute(77, "ChildContent", (RenderFragment)(content =>
                                {
                                    foreach (var one in oneLevel.UserInfoList)
                                    {
                                        // Users who have not acted get "indigo lighten-3"; users
                                        // who acted get green when IsPass is true and "error" when
                                        // it is false or null.
                                        string color = !one.IsAction ? "indigo lighten-3" : (one.IsPass == true ? "green" : "error");
                                        // Only users who acted get a badge; the badge icon appears
                                        // only when IsPass is true or false, so an acted user with
                                        // a null IsPass gets an empty badge.
                                        if (one.IsAction)
                                        {
                                            content.OpenComponent<MBadge>(78);
                                            content.AddAttribute(79, "OverLap", true);
                                            content.AddAttribute(80, "Bordered", true);
                                            content.AddAttribute(81, "Color", "white");
                                            content.AddAttribute(82, "Class", "mx-4 my-2");
                                            content.AddAttribute(83, "BadgeContent", (RenderFragment)(badge =>
                                            {
                                                if (one.IsPass == true)
                                                {
                                                    RenderBadgeIcon(badge, 84, color, "mdi-check-circle");
                                                }
                                                else if (one.IsPass == false)
                                                {
                                                    RenderBadgeIcon(badge, 85, color, "mdi-close-circle");
                                                }
                                            }));
                                            content.AddAttribute(86, "ChildContent", (RenderFragment)(user =>
                                            {
                                                // The note under the name is the action time in
                                                // MM-dd HH:mm form; with no ActionTime the note is
                                                // null and its div stays empty.
                                                RenderUser(user, 87, null, color, one.UserName, one.ActionTime?.ToString("MM-dd HH:mm"));
                                            }));
                                            content.CloseComponent();
                                        }
                                        else
                                        {
                                            // A user who did not act is marked 待审批 while their
                                            // level is undecided, and 跳过审批 once the level has a
                                            // result without them.
                                            RenderUser(content, 88, "mx-4 my-2", color, one.UserName, oneLevel.IsPass == null ? "待审批" : "跳过审批");
                                        }
                                    }
                                }));
                                panel.CloseComponent();
                            }));
                            panels.CloseComponent();
                        }
                    }));
                    container.CloseComponent();
                }));
                sheet.CloseComponent();
                sheet.CloseElement();

                // The cancel footer appears only while the order is 待审批; every other state shows a
                // read-only sheet.
                if (approvalOrder.State == EnumApprovalOrderState.待审批)
                {
                    sheet.OpenComponent<MFooter>(89);
                    sheet.AddAttribute(90, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<MRow>(91);
                        footer.AddAttribute(92, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<MCol>(93);
                            row.AddAttribute(94, "Class", "text-right");
                            row.AddAttribute(95, "Cols", (StringNumber)12);
                            row.AddAttribute(96, "ChildContent", (RenderFragment)(col =>
                            {
                                col.OpenComponent<MButton>(97);
                                col.AddAttribute(98, "Rounded", true);
                                col.AddAttribute(99, "Outlined", true);
                                col.AddAttribute(100, "Color", "warning");
                                // Bound to CancelApprovalOrder, which asks for confirmation before
                                // any API call.
                                col.AddAttribute(101, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelApprovalOrder));
                                col.AddAttribute(102, "Block", true);
                                col.AddAttribute(103, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(104, "关闭送审")));
                                col.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        footer.CloseComponent();
                    }));
                    sheet.CloseComponent();
                }

                sheet.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one step of the card: an optional divider div, a 30px coloured avatar with a white
        /// icon, and the label under it. The region keeps the fixed inner sequence numbers apart
        /// from the caller's.
        /// </summary>
        void RenderStep(RenderTreeBuilder builder, int sequence, string? divider, string color, string icon, string label, bool smallIcon)
        {
            builder.OpenRegion(sequence);
            if (divider != null)
            {
                // The divider string is placed as the class name inside raw markup; the callers
                // pass only fixed values such as "Divider" or "Divider Active".
                builder.AddMarkupContent(0, $"<div class=\"{divider}\"></div>");
            }
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "OneStep");
            builder.OpenComponent<MAvatar>(3);
            builder.AddAttribute(4, "Size", (StringNumber)30);
            builder.AddAttribute(5, "Color", color);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(avatar =>
            {
                avatar.OpenComponent<MIcon>(7);
                avatar.AddAttribute(8, "Color", "white");
                if (smallIcon)
                {
                    // When smallIcon is false no Size is passed, so the icon keeps MIcon's own
                    // default size.
                    avatar.AddAttribute(9, "Size", (StringNumber)20);
                }
                avatar.AddAttribute(10, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(11, icon)));
                avatar.CloseComponent();
            }));
            builder.CloseComponent();
            // The label is added as raw markup after a line break, so it must be markup-safe text;
            // every caller passes a fixed string.
            builder.AddMarkupContent(12, $"<br>{label}");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one labelled dense SFormRow in a region, so the container can call it several
        /// times with only one sequence number per call.
        /// </summary>
        void RenderFormRow(RenderTreeBuilder builder, int sequence, string label, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SFormRow>(0);
            builder.AddAttribute(1, "label", label);
            builder.AddAttribute(2, "dense", (bool?)true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(row => row.AddContent(4, value)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// A 20px icon with no margin or padding, used as badge content to mark a user's pass or
        /// reject.
        /// </summary>
        void RenderBadgeIcon(RenderTreeBuilder builder, int sequence, string color, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MIcon>(0);
            builder.AddAttribute(1, "Color", color);
            builder.AddAttribute(2, "Size", (StringNumber)20);
            builder.AddAttribute(3, "Class", "ma-0 pa-0");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(5, icon)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws one user as a centred inline block: a 40px avatar with a generic account icon, the
        /// user name, and a small grey note line below.
        /// </summary>
        void RenderUser(RenderTreeBuilder builder, int sequence, string? cssClass, string color, string userName, string? note)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:inline-block;text-align:center");
            if (cssClass != null)
            {
                // The class attribute is added only when the caller gives one; the badge path
                // passes null because the badge carries its own margins.
                builder.AddAttribute(2, "Class", cssClass);
            }
            builder.OpenComponent<MAvatar>(3);
            builder.AddAttribute(4, "Color", color);
            builder.AddAttribute(5, "Size", (StringNumber)40);
            builder.AddAttribute(6, "Style", "margin-bottom:5px");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(avatar =>
            {
                avatar.OpenComponent<MIcon>(8);
                avatar.AddAttribute(9, "Dark", true);
                avatar.AddAttribute(10, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(11, "mdi-account-circle")));
                avatar.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(12, "<br>");
            // The user name goes in through AddContent, so it is rendered as text, not markup.
            builder.AddContent(13, userName);
            builder.AddMarkupContent(14, "<br>");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "style", "color:#ccc; font-size:10px;margin-top:3px");
            builder.AddContent(17, note);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs only when the user confirms and an order is loaded; the spinner shown next is
        /// hidden in the finally block on every path, including exceptions.
        /// </summary>
        async Task CancelApprovalOrder()
        {
            bool confirmed = await _popSvc.ConfirmAsync("关闭送审", "您是否确认关闭送审？", AlertTypes.Warning);
            if (confirmed && this.approvalOrder != null)
            {
                _popSvc.ShowProgressCircular();
                try
                {
                    var res = await approvalApi.CancelApprovalOrder(new DtoCancelApprovalOrder { Id = this.approvalOrder.Id, CancelReason = "用户自己发起关闭送审" });
                    // Success needs both a successful response and a true Dto; anything else shows
                    // the server's message and keeps the sheet open.
                    if (res.Success && res.Dto == true)
                    {
                        // The sheet is closed before the five-second wait, so the user sees it
                        // close while the spinner stays up.
                        this.bottomSheet = false;
                        await Task.Delay(5000);
                        // The reload looks up the order by its id only, with the order and apply
                        // ids left as default. If the reload fails, the old data, still 待审批,
                        // stays on screen.
                        await this.Init(this.approvalOrder?.Id, default, default);
                        // FinishDo is raised only after the reload has been awaited, so the parent
                        // is notified after this component has asked for the new state.
                        await this.FinishDo.InvokeAsync();
                        await this._popSvc.ShowToast("取消成功");
                    }
                    else
                    {
                        await this._popSvc.ShowToast(res.Message);
                    }
                }
                catch
                {
                    // Any exception from the API call or the reload ends here; the sheet state and
                    // FinishDo are left untouched.
                    await this._popSvc.ShowToast("取消审批单发生错误", AlertTypes.Error);
                }
                finally
                {
                    this._popSvc.HideProgressCircular();
                }
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // The handler is registered only once, on the first render; later renders reuse the
            // stored registration.
            if (firstRender)
            {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }
        /// <summary>
        /// While the sheet is open, a navigation (for example the browser back button) closes the
        /// sheet and is cancelled. The next navigation finds the sheet closed and goes through.
        /// </summary>
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {

            if (bottomSheet == true)
            {
                bottomSheet = false;
                context.PreventNavigation();
                // The handler runs outside the normal event flow, so a re-render is requested here
                // to hide the sheet.
                this.StateHasChanged();
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Holds the navigation handler registration; it stays null if the component never
        /// rendered.
        /// </summary>
        IDisposable? registration;
        /// <summary>
        /// Removes the location-changing handler, so a disposed component no longer blocks
        /// navigation; with no registration it does nothing.
        /// </summary>
        public void Dispose()
        {
            registration?.Dispose();
        }
    }
}
