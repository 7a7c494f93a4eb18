/*
 * Shows an exchange button for one order; clicking it loads the order detail and opens a bottom
 * sheet that lists the order's trips and tickets. Tapping tickets builds a selection that is kept
 * to a single trip, tracked by CheckedRoute and CheckedTickets, and these also drive the check
 * icons on each redraw. The footer button runs NextStep, which copies the selection into the
 * shared FlightStateContainer as ExchangeRq, loads the travel control configuration through
 * GetControls, derives the allowed date window and navigates to the date-choosing page. While the
 * sheet is open, a location-changing handler turns any other navigation into closing the sheet.
 */
using Commom;
using Common;
using MiroNex.Order;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Masa.Blazor.Popup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;
using ClientApi.Order;
using ClientApi.Config;
using BlazorComponent;

namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public class BtnToExchange : ComponentBase, IDisposable
    {
        [Inject]
        MiroNex.Order.OrderApi _orderApi { get; set; }
        [Inject]
        ClientApi.Order.ApprovalApi _approvalApi { get; set; }
        [Inject]
        UserService _userSvc { get; set; }
        [Inject]
        FlightControlApi _flightControlApi { get; set; }
        [Inject]
        NavigationManager _navManager { get; set; }
        /// <summary>
        /// Shared state that carries ExchangeRq, ControlInfo and the search models to the page
        /// reached after NextStep; its OnChange event also re-renders this component.
        /// </summary>
        [Inject]
        FlightStateContainer flightState { get; set; }
        [Inject]
        IPopupService _popSvc {  get; set; }

        /// <summary>
        /// Identifies the order whose detail is fetched each time the button is clicked; nothing is
        /// loaded before that click.
        /// </summary>
        [Parameter]
        public Guid OrderId { get; set; }

        /// <summary>
        /// Open state of the bottom sheet. It is written by OpenBottomSheet, by the sheet's
        /// ValueChanged callback, by the close icon and by OnLocationChanging.
        /// </summary>
        public bool bottomSheet = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MButton>(0);
            builder.AddAttribute(1, "Rounded", true);
            builder.AddAttribute(2, "Dark", true);
            builder.AddAttribute(3, "Color", "orange");
            builder.AddAttribute(4, "Style", "mx-1");
            // goToLoading is set before the first await in OpenBottomSheet. Blazor re-renders
            // after the synchronous part of an event handler, so the spinner shows while the order
            // detail is fetched.
            builder.AddAttribute(5, "Loading", goToLoading);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBottomSheet));
            builder.AddAttribute(7, "Depressed", true);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "改签")));
            builder.CloseComponent();

            builder.OpenComponent<MBottomSheet>(9);
            builder.AddAttribute(10, "Value", bottomSheet);
            // Two-way binding: when the sheet closes itself (for example by tapping outside it),
            // the field is updated so that the next render does not reopen it.
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { bottomSheet = value; }));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderSheet);
            builder.CloseComponent();
        }

        /// <summary>
        /// 底部弹出的改签行程选择内容
        /// </summary>
        private void RenderSheet(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "BottomSheetBox");
            builder.AddAttribute(2, "style", "background:#e9eaee;");

            builder.OpenComponent<MToolbar>(3);
            builder.AddAttribute(4, "Dense", true);
            // Elevation 0 gives a flat toolbar that blends with the sheet's background colour.
            builder.AddAttribute(5, "Elevation", (StringNumber)0);
            builder.AddAttribute(6, "Color", "#e9eaee");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MToolbarTitle>(0);
                toolbar.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(0, "<b>选择改签行程</b>")));
                toolbar.CloseComponent();

                toolbar.OpenComponent<MSpacer>(2);
                toolbar.CloseComponent();

                toolbar.OpenComponent<MButton>(3);
                toolbar.AddAttribute(4, "Icon", true);
                // Only hides the sheet. CheckedRoute and CheckedTickets are left as they are, so
                // the selection is still shown when the sheet is reopened.
                toolbar.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = false; }));
                toolbar.AddAttribute(6, "ChildContent", (RenderFragment)(btn =>
                {
                    btn.OpenComponent<MIcon>(0);
                    btn.AddAttribute(1, "ChildContent", (RenderFragment)(icon => icon.AddContent(0, "mdi-close-circle")));
                    btn.CloseComponent();
                }));
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "content");
            builder.OpenComponent<MContainer>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderTrips);
            builder.CloseComponent();
            builder.CloseElement();

            // The next-step footer appears only when there are trips to choose from. It checks the
            // same condition as RenderTrips, so an empty or failed load shows just the empty
            // message.
            if (model != null && model.Trips.Count > 0)
            {
                builder.OpenComponent<MFooter>(12);
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<MButton>(0);
                    footer.AddAttribute(1, "Rounded", true);
                    footer.AddAttribute(2, "Block", true);
                    footer.AddAttribute(3, "Color", "orange");
                    footer.AddAttribute(4, "Dark", true);
                    footer.AddAttribute(5, "Class", "my-2");
                    footer.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextStep));
                    footer.AddAttribute(7, "Depressed", true);
                    footer.AddAttribute(8, "ChildContent", (RenderFragment)(btn => btn.AddMarkupContent(0, "下一步")));
                    footer.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// 可改签的行程及机票列表
        /// </summary>
        private void RenderTrips(RenderTreeBuilder builder)
        {
            if (model != null && model.Trips.Count > 0)
            {
                // Sequence numbers are fixed per source position and repeat on every iteration, as
                // Blazor's diffing expects for loops.
                foreach (var trip in model.Trips)
                {
                    builder.OpenElement(0, "h4");
                    // Renders the header as month/day, the weekday text from DateHelper and the
                    // departure time, followed by the takeoff label.
                    builder.AddContent(1, trip.DepartureTime.ToString("MM月dd日"));
                    builder.AddContent(2, " ");
                    builder.AddContent(3, DateHelper.ToChineseString(trip.DepartureTime.DayOfWeek));
                    builder.AddContent(4, " ");
                    builder.AddContent(5, trip.DepartureTime.ToString("HH:mm"));
                    builder.AddMarkupContent(6, " 起飞");
                    builder.CloseElement();

                    builder.OpenElement(7, "div");
                    builder.AddContent(8, trip.FlightNO);
                    builder.AddMarkupContent(9, " ");
                    builder.AddContent(10, trip.DepartureCityName);
                    builder.AddContent(11, " (");
                    builder.AddContent(12, trip.DepartureCityCode);
                    builder.AddMarkupContent(13, ") - ");
                    builder.AddContent(14, trip.ArrivalCityName);
                    builder.AddContent(15, " (");
                    builder.AddContent(16, trip.ArrivalCityCode);
                    builder.AddMarkupContent(17, ")");
                    builder.CloseElement();

                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "WaitRefundOrExchangeCard");
                    foreach (var ticket in trip.Tickets)
                    {
                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "class", "one oneTicket");
                        // The foreach variables trip and ticket are fresh on each iteration, so
                        // every handler toggles its own ticket.
                        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckTicket(trip, ticket)));

                        builder.OpenElement(23, "div");
                        builder.AddContent(24, ticket.PassengerName);
                        builder.AddMarkupContent(25, " <br>");
                        builder.OpenElement(26, "span");
                        builder.AddAttribute(27, "class", "ticketNo");
                        builder.AddContent(28, ticket.TicketNO);
                        builder.CloseElement();
                        builder.CloseElement();

                        string iconColor;
                        string iconName;
                        // A ticket is shown as unchecked when nothing is selected, when its trip
                        // has a different SegmentKey from the chosen route, or when it is absent
                        // from CheckedTickets. Only SegmentKey is compared here, while CheckTicket
                        // compares TripKey as well.
                        if (CheckedRoute == null || CheckedRoute.SegmentKey != trip.SegmentKey || CheckedTickets.FindIndex(q => q.TicketId == ticket.TicketId) < 0)
                        {//未选中
                            iconColor = "grey lighten-1";
                            // Within the chosen trip, or when nothing is chosen, an empty circle
                            // marks a ticket as selectable. On other trips a minus icon signals
                            // that they cannot join the current selection.
                            iconName = CheckedRoute == null || trip.SegmentKey == CheckedRoute.SegmentKey ? "mdi-circle-outline" : "mdi-minus-circle";
                        }
                        else
                        {//已选中
                            iconColor = "orange";
                            iconName = "mdi-check-circle";
                        }

                        builder.OpenElement(29, "div");
                        builder.OpenComponent<MIcon>(30);
                        builder.AddAttribute(31, "Color", iconColor);
                        builder.AddAttribute(32, "ChildContent", (RenderFragment)(icon => icon.AddContent(0, iconName)));
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown both when the order detail could not be loaded (model null) and when the
                // order has no trips.
                builder.AddMarkupContent(33, "<div>未查询到可改签的行程</div>");
            }
        }


        /// <summary>
        /// 改签基本信息
        /// </summary>
        public ModelFlightGoToRefundOrExchange model { get; set; }

        //获取备改签行程
        private async Task OpenBottomSheet()
        {
            goToLoading = true;
            try
            {
                // If the call does not succeed, model keeps whatever it held before, which is null
                // on first use. The sheet still opens below and shows the empty message.
                var orderRes = await _orderApi.GetOrderDetail(OrderId);
                if (orderRes.Success)
                {
                    // The null-conditional makes a successful response without a Dto also yield a
                    // null model.
                    model = orderRes.Dto?.ToGoToRefundOrExchangeModel();
                }
                bottomSheet = true;
            }
            finally
            {
                // Runs even if the API call throws, so the button never stays stuck in its loading
                // state.
                goToLoading = false;
            }
        }

        /// <summary>
        /// 选中的行程
        /// </summary>
        public ModelFlightGoToRefundOrExchangeCheckedRoute CheckedRoute { get; set; }

        /// <summary>
        /// 选中的票
        /// </summary>
        public List<ModelFlightGoToRefundOrExchangeCheckedTicket> CheckedTickets { get; set; } = new List<ModelFlightGoToRefundOrExchangeCheckedTicket>();

        /// <summary>
        /// 选中待改签的行程
        /// </summary>
        /// <param name="trip"></param>
        /// <param name="ticket"></param>
        /// <returns></returns>
        private async Task CheckTicket(ModelFlightGoToRefundOrExchange.GoToRefundOrExchangeTrip trip, ModelFlightGoToRefundOrExchange.GoToReundOrExchangeTicket ticket)
        {
            // Tickets from another trip are rejected whenever a route is chosen. A trip counts as
            // the same only if both its TripKey and its SegmentKey match.
            if (CheckedRoute != null)
            {
                if (CheckedRoute.TripKey != trip.Key || CheckedRoute.SegmentKey != trip.SegmentKey)
                {
                    await _popSvc.ShowToast("相同行程方可一起改签", AlertTypes.Warning);
                    return;
                }
            }

            // Clicking a selected ticket toggles it off. Example: tapping A then B on trip 1 gives
            // [A,B]; tapping A gives [B]; tapping B empties the list and clears the route, so any
            // trip can be chosen again.
            var index = CheckedTickets.FindIndex(q => q.TicketId == ticket.TicketId);//查找当前行程是否已经选中
            if (index >= 0)
            {//已选中 取消选中
                CheckedTickets.RemoveAt(index);
                if (CheckedTickets.Count == 0)
                {
                    // Clearing the route once the list is empty is what lets the next tap start a
                    // selection on a different trip.
                    CheckedRoute = null;
                }
            }
            else
            {//未选中
                // Once the check above has passed, any existing route already matches this trip.
                // The route object is rebuilt from the trip on every add, which keeps its copied
                // fields current.
                if (CheckedRoute == null || CheckedTickets.Count == 0 || trip.SegmentKey == CheckedRoute.SegmentKey)
                {//重新选择行程|| 还没重选择行程| || 之前选择的是当前行程
                    // Copies the trip's cities, time, flight number, keys and segments. NextStep
                    // builds the exchange request from this copy and not from the trip list.
                    CheckedRoute = new ModelFlightGoToRefundOrExchangeCheckedRoute
                    {
                        ArrivalCityName = trip.ArrivalCityName,
                        ArrivalCityCode = trip.ArrivalCityCode,
                        DepartureCityName = trip.DepartureCityName,
                        DepartureCityCode = trip.DepartureCityCode,
                        DepartureTime = trip.DepartureTime,
                        FlightNO = trip.FlightNO,
                        TripKey = trip.Key,
                        SegmentKey = trip.SegmentKey,
                        Segments = trip.Segments
                    };

                    CheckedTickets.Add(new ModelFlightGoToRefundOrExchangeCheckedTicket
                    {
                        PassengerName = ticket.PassengerName,
                        UserId = ticket.UserId,
                        UserOrganizationId = ticket.UserOrganizationId,
                        TicketId = ticket.TicketId,
                        Key = ticket.Key,
                        TicketNo = ticket.TicketNO,
                        CabinCode = "",//默认无舱位
                        ApprovalId = ticket.ApprovalId,
                        ApprovalNo = ticket.ApprovalNo,
                        FareBasisCode = ticket.FareBasisCode
                    });
                }
                else
                {
                    await _popSvc.ShowToast("相同行程方可一起改签", AlertTypes.Warning);
                }
            }
        }

        /// <summary>
        /// 下一步
        /// </summary>
        /// <returns></returns>
        private async Task NextStep()
        {
            try
            {
                // The progress indicator is shown before validation, so early returns rely on the
                // finally block to hide it.
                _popSvc.ShowProgressCircular();
                if (CheckedRoute == null || CheckedTickets.Count == 0)
                {
                    await _popSvc.ShowToast("未选择待改签行程", AlertTypes.Warning);
                    return;
                }

                // A new request is built on each attempt, so minDate and maxDate start at their
                // default values. CheckedRoute and the CheckedTickets list are assigned by
                // reference, so later edits to the selection on this component reach the stored
                // request.
                flightState.ExchangeRq = new ModelExchangeOrRefundReq
                {
                    OrderNo = model.OrderNo,
                    OrderId = model.OrderId,
                    ClientId = model.ClientId,
                    ApprovalId = model.ApprovalId,
                    TravelMode = model.TravelMode,
                    ArrivalCityCode = CheckedRoute.ArrivalCityCode,
                    ArrivalCityName = CheckedRoute.ArrivalCityName,
                    CheckedRoute = CheckedRoute,
                    CheckedTickets = CheckedTickets,
                    FlightNO = CheckedRoute.FlightNO,
                    DepartureCityCode = CheckedRoute.DepartureCityCode,
                    DepartureCityName = CheckedRoute.DepartureCityName,
                    ExchangeDepartureDate = DateOnly.FromDateTime(CheckedRoute.DepartureTime),
                    SourceDepartureTime = CheckedRoute.DepartureTime
                };

                // For travel modes other than 因公 this returns true without loading
                // ControlInfo. The window check below reads ControlInfo only for 因公.
                var controlFlag = await GetControls();
                if (!controlFlag)
                {
                    await _popSvc.ShowToast("未能获取到差旅管控配置，请联系管理员设置", AlertTypes.None);
                    return;
                }

                // The approval-window limits apply only to 因公 orders when the control
                // configuration enables both the trip-date control and the exchange control. In
                // every other case the default dates below are used.
                if (flightState.ExchangeRq.TravelMode == EnumTravelMode.因公 && flightState.ControlInfo.BusinessTripControlTripDate && flightState.ControlInfo.IsChangeControl)//开启公出行时间必须在申请单选定的时间段内配置  且 开启改签管控
                {//改签到行程时间的管控并不能保证改签的行程在申请单设定的范围内 需要用户选择的时候去保证
                    // The window is taken from the approval of the first selected ticket. If that
                    // ticket has no approval id, no window is applied and the defaults stay in
                    // force.
                    var apprId = CheckedTickets.FirstOrDefault()?.ApprovalId;
                    if (apprId != null)
                    {
                        var apprRes = await _approvalApi.GetApproval(apprId.Value);
                        if (apprRes.Success)
                        {
                            var approval = apprRes.Dto;
                            if (approval.EndTime != null)
                            {
                                // The exchange is refused once today is past the approval's end
                                // date plus the grace days. Example: an end date on the 10th with
                                // 2 grace days allows exchanges through the 12th and refuses them
                                // from the 13th.
                                if (DateOnly.FromDateTime(DateTime.Now) > approval.EndTime.Value.AddDays(flightState.ControlInfo.BusinessTripControlTripDateNextFewDay))
                                {
                                    await _popSvc.ShowToast($"已过了申请单的结束日期{approval.EndTime.Value.AddDays(flightState.ControlInfo.BusinessTripControlTripDateNextFewDay)},无法改签", AlertTypes.None);
                                    return;
                                }
                            }
                            //初始化时间区间管控  改签起飞时间必须在申请单的时间范围内
                            flightState.ExchangeRq.minDate = approval != null && approval.StartTime != null && (DateOnly.FromDateTime(DateTime.Now) <= approval.StartTime.Value.AddDays(-1 * flightState.ControlInfo.BusinessTripControlTripDateFirstFewDay)) ? approval.StartTime.Value.AddDays(-1 * flightState.ControlInfo.BusinessTripControlTripDateFirstFewDay) : //改签时间非当天
                                                                                                                                                                                              DateOnly.FromDateTime(DateTime.Now);//改签时间为当天
                            // Latest date: the approval end plus the grace days, capped at one
                            // year from today.
                            flightState.ExchangeRq.maxDate = approval != null && approval.EndTime != null && (approval.EndTime.Value.AddDays(flightState.ControlInfo.BusinessTripControlTripDateNextFewDay) <= DateOnly.FromDateTime(DateTime.Now).AddYears(1)) ? approval.EndTime.Value.AddDays(flightState.ControlInfo.BusinessTripControlTripDateNextFewDay) :
                                                DateOnly.FromDateTime(DateTime.Now).AddYears(1);
                        }
                        else
                        {
                            await _popSvc.ShowToast("获取申请单信息失败", AlertTypes.None);
                            return;
                        }
                    }
                }

                // default(DateOnly) means no window was derived above, so the range falls back to
                // the period from today to one year ahead.
                if (flightState.ExchangeRq.minDate == default)
                {
                    flightState.ExchangeRq.minDate = DateOnly.FromDateTime(DateTime.Now);
                }
                if (flightState.ExchangeRq.maxDate == default)
                {
                    flightState.ExchangeRq.maxDate = DateOnly.FromDateTime(DateTime.Now.AddYears(1));
                }

                // This must be set before NavigateTo. OnLocationChanging reads it to let this
                // navigation through instead of closing the sheet and cancelling it.
                isNextStep = true;

                _navManager.NavigateTo("/flight/exchange_choose_date", false);
            }
            catch
            {
                // Any exception in the flow ends in a generic toast. The navigation does not
                // happen, and the finally block still hides the progress indicator.
                await _popSvc.ShowToast("未知错误", AlertTypes.None);
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }
        }

        /// <summary>
        /// 获取机票差旅管控配置
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetControls()
        {
            try
            {
                // The user info is loaded on every call and kept in userInfo. Without it the check
                // fails for every travel mode.
                userInfo = await _userSvc.GetUserInfo();//获取当前员工信息
                if (userInfo == null)
                {
                    await _popSvc.ShowToast("未获取到员工信息", AlertTypes.Warning);
                    return false;
                }

                if (model?.TravelMode == EnumTravelMode.因公)//公出行 国内机票管控配置
                {
                    // The shared search request and results are reset before the control settings
                    // are loaded for this exchange.
                    flightState.SearchRq = new FlightSearchRqModel();
                    flightState.SearchRss = new List<FlightSearchRsModel>();

                    if (userInfo.CurrentOrganization == null)
                    {
                        await _popSvc.ShowToast("未获取到员工当前组织信息，请联系管理员 ", AlertTypes.Warning);
                        return false;
                    }
                    // The control settings are looked up by the settlement entity of the user's
                    // current organization, so the check above must run first.
                    var controlRes = await _flightControlApi.GetDomesticFlightControl(userInfo.CurrentOrganization.SettlementEntityId);

                    if (!controlRes.Success)
                    {
                        await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                        return false;
                    }

                    if (controlRes.Dto?.Config == null)
                    {
                        await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                        return false;
                    }

                    // NextStep reads ControlInfo right after this method returns true, and only
                    // for 因公 orders, which are the only ones that set it here.
                    flightState.ControlInfo = controlRes.Dto.Config;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every exception is reported as false. NextStep then shows its
                // missing-configuration toast rather than the generic error.
                return false;
            }
        }


        protected override void OnInitialized()
        {

            // Re-renders whenever the shared flight state changes. The handler is removed in
            // Dispose, because the delegate would otherwise keep this component referenced from
            // the container.
            flightState.OnChange += StateHasChanged;
        }
        private IDisposable? registration;
        #region 监听页面是否跳转
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Registered only once, after the first render. The returned registration is
                // disposed in Dispose.
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        private ValueTask OnLocationChanging(LocationChangingContext context)
        {
            // While the sheet is open, a navigation such as the browser's back action closes the
            // sheet and is cancelled. Once isNextStep is true, navigations pass through unchanged.
            if (bottomSheet && !isNextStep)
            {
                bottomSheet = false;
                context.PreventNavigation();
                StateHasChanged();
            }
            return ValueTask.CompletedTask;

        }
        #endregion
        /// <summary>
        /// Set only by NextStep, just before it navigates to the date-choosing page.
        /// </summary>
        private bool isNextStep = false;//当前是下一步
        /// <summary>
        /// Filled by GetControls and read there for the organization's settlement entity.
        /// </summary>
        private ModelUserInfo userInfo;//员工信息

        /// <summary>
        /// Bound to the exchange button's Loading state while OpenBottomSheet fetches the order.
        /// </summary>
        public bool goToLoading = false;
        public void Dispose()
        {
            // Null if the component was disposed before its first render, so no location handler
            // was ever registered.
            registration?.Dispose();
            flightState.OnChange -= StateHasChanged;
        }

    }
}
