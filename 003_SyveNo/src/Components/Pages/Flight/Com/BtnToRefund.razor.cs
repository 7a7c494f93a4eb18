/*
 * Renders a "refund offline" button for one order, plus a bottom sheet where the user picks
 * tickets to refund from a single trip. The button first shows a confirm dialog. Confirming starts
 * a phone call. Cancelling loads the order detail into `model` and opens the sheet. Ticket clicks
 * go through `CheckTicket`, which keeps `CheckedRoute` and `CheckedTickets` consistent. The
 * footer's `NextStep` runs the user and travel-control checks in `GetControls`, stores a refund
 * request in the shared `FlightStateContainer`, and navigates to the refund page. A
 * location-changing handler, registered after the first render and disposed in `Dispose`, makes
 * back-navigation close an open sheet instead of leaving the page.
 */
using MiroNex.Order;

using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;


using Masa.Blazor;

using BlazorComponent;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

using SyveNo.Components.Pages.Flight.Models;
using Shares.Enums;
using Commom;
using Common;
using ClientApi.Config;

namespace SyveNo.Components.Pages.Flight.Com;

/// <summary>
/// Only authorized users can reach this component. It subscribes to the shared flight state and to
/// navigation events, so it implements `IDisposable` to undo both subscriptions.
/// </summary>
[Authorize]
public class BtnToRefund : ComponentBase, IDisposable
{
    [Parameter] public Guid OrderId { get; set; }

    [Inject] private OrderApi _orderApi { get; set; }

    [Inject] private ClientApi.Order.ApprovalApi _approvalApi { get; set; }

    [Inject] private UserService _userSvc { get; set; }

    [Inject] private ClientApi.Config.FlightControlApi _flightControlApi { get; set; }

    [Inject] private NavigationManager _navManager { get; set; }

    [Inject] private State.FlightStateContainer flightState { get; set; }

    [Inject] private IPopupService _popSvc { get; set; }

    /// <summary>
    /// Built from the order detail each time the sheet is opened through the cancel path. It stays
    /// null, or keeps its previous value, when the detail call fails. `NextStep` reads it without a
    /// null check, because the footer that triggers `NextStep` only renders when `model` has trips.
    /// </summary>
    public ModelFlightGoToRefundOrExchange? model { get; set; }

    /// <summary>
    /// Tickets selected for refund. Every entry belongs to the trip held in `CheckedRoute`. The
    /// list is not cleared when the sheet is reopened, so selections survive a reload of `model`.
    /// </summary>
    public List<ModelFlightGoToRefundOrExchangeCheckedTicket> CheckedTickets { get; set; } = [];

    /// <summary>
    /// Bound two-way to the sheet's Value/ValueChanged, so closing the sheet by swipe or overlay
    /// also resets this flag.
    /// </summary>
    public bool bottomSheet = false;

    /// <summary>
    /// Drives the main button's Loading state while the order detail is being fetched.
    /// </summary>
    public bool goToLoading = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MButton>(0);
        builder.AddComponentParameter(1, "Rounded", true);
        builder.AddComponentParameter(2, "Dark", true);
        builder.AddComponentParameter(3, "Color", "error");
        builder.AddComponentParameter(4, "Class", "mx-1");
        // Shows a spinner on the button for the duration of `OpenBottomSheet`.
        builder.AddComponentParameter(5, "Loading", goToLoading);
        builder.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBottomSheet));
        builder.AddComponentParameter(7, "Depressed", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(9, "线下退票");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\r\n\r\n");

        builder.OpenComponent<MBottomSheet>(11);
        builder.AddComponentParameter(12, "Value", bottomSheet);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => bottomSheet = value));
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(sheet =>
        {
            sheet.OpenElement(15, "div");
            sheet.AddAttribute(16, "class", "BottomSheetBox");
            sheet.AddAttribute(17, "style", "background:#e9eaee;");

            sheet.OpenComponent<MToolbar>(18);
            sheet.AddComponentParameter(19, "Dense", true);
            sheet.AddComponentParameter(20, "Elevation", (StringNumber)0);
            sheet.AddComponentParameter(21, "Color", "#e9eaee");
            sheet.AddAttribute(22, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MToolbarTitle>(23);
                toolbar.AddAttribute(24, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddMarkupContent(25, "<b>选择退票行程</b>");
                }));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(26, "\r\n            ");
                toolbar.OpenComponent<MSpacer>(27);
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(28, "\r\n            ");
                toolbar.OpenComponent<MButton>(29);
                toolbar.AddComponentParameter(30, "Icon", true);
                toolbar.AddComponentParameter(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = false; }));
                toolbar.AddAttribute(32, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MIcon>(33);
                    button.AddAttribute(34, "ChildContent", (RenderFragment)(icon =>
                    {
                        icon.AddContent(35, "mdi-close-circle");
                    }));
                    button.CloseComponent();
                }));
                toolbar.CloseComponent();
            }));
            sheet.CloseComponent();
            sheet.AddMarkupContent(36, "\r\n        ");

            sheet.OpenElement(37, "div");
            sheet.AddAttribute(38, "class", "content");
            sheet.OpenComponent<MContainer>(39);
            sheet.AddAttribute(40, "ChildContent", (RenderFragment)(container =>
            {
                // With no model or an empty trip list, the container shows only a "no refundable
                // trips" message.
                if (model != null && model.Trips.Count > 0)
                {
                    // Each trip renders a date/time heading, a flight line with city names and
                    // codes, and a card listing its tickets. The sequence numbers repeat on every
                    // loop pass, as Blazor expects for loops.
                    foreach (var trip in model.Trips)
                    {
                        container.OpenElement(41, "h4");
                        container.AddContent(42, trip.DepartureTime.ToString("MM月dd日"));
                        container.AddContent(43, " ");
                        container.AddContent(44, DateHelper.ToChineseString(trip.DepartureTime.DayOfWeek));
                        container.AddContent(45, " ");
                        container.AddContent(46, trip.DepartureTime.ToString("HH:mm"));
                        container.AddMarkupContent(47, " 起飞\r\n                        ");
                        container.CloseElement();
                        container.AddMarkupContent(48, "\r\n                        ");

                        container.OpenElement(49, "div");
                        container.AddContent(50, trip.FlightNO);
                        container.AddMarkupContent(51, "\r\n                            ");
                        container.AddContent(52, trip.DepartureCityName);
                        container.AddContent(53, " (");
                        container.AddContent(54, trip.DepartureCityCode);
                        container.AddMarkupContent(55, ")\r\n                            -\r\n                            ");
                        container.AddContent(56, trip.ArrivalCityName);
                        container.AddContent(57, " (");
                        container.AddContent(58, trip.ArrivalCityCode);
                        container.AddMarkupContent(59, ")\r\n\r\n\r\n                        ");
                        container.CloseElement();
                        container.AddMarkupContent(60, "\r\n                        ");

                        container.OpenElement(61, "div");
                        container.AddAttribute(62, "class", "WaitRefundOrExchangeCard");
                        foreach (var ticket in trip.Tickets)
                        {
                            container.OpenElement(63, "div");
                            container.AddAttribute(64, "class", "one oneTicket");
                            // The closure captures this iteration's trip and ticket, so each row
                            // toggles its own ticket.
                            container.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckTicket(trip, ticket)));

                            container.OpenElement(66, "div");
                            container.AddContent(67, ticket.PassengerName);
                            container.AddMarkupContent(68, " <br>");
                            container.OpenElement(69, "span");
                            container.AddAttribute(70, "class", "ticketNo");
                            container.AddContent(71, ticket.TicketNO);
                            container.CloseElement();
                            container.CloseElement();
                            container.AddMarkupContent(72, "\r\n                                    ");

                            container.OpenElement(73, "div");
                            // There are three icon states. If the ticket is not selected and no
                            // route is chosen, or the route is on the same segment, it shows an
                            // empty circle. If the ticket is not selected and another segment is
                            // chosen, it shows a minus circle. If the ticket is selected on the
                            // current segment, it shows a red check. For example, with
                            // `CheckedRoute.SegmentKey` "A", a ticket on segment "B" shows the
                            // minus icon. This check compares only `SegmentKey`, while
                            // `CheckTicket` also compares `TripKey`.
                            if (CheckedRoute == null || CheckedRoute.SegmentKey != trip.SegmentKey || CheckedTickets.FindIndex(q => q.TicketId == ticket.TicketId) < 0)
                            {
                                if (CheckedRoute == null || trip.SegmentKey == CheckedRoute.SegmentKey)
                                {
                                    container.OpenComponent<MIcon>(74);
                                    container.AddComponentParameter(75, "Color", "grey lighten-1");
                                    container.AddAttribute(76, "ChildContent", (RenderFragment)(icon =>
                                    {
                                        icon.AddContent(77, "mdi-circle-outline");
                                    }));
                                    container.CloseComponent();
                                }
                                else
                                {
                                    container.OpenComponent<MIcon>(78);
                                    container.AddComponentParameter(79, "Color", "grey lighten-1");
                                    container.AddAttribute(80, "ChildContent", (RenderFragment)(icon =>
                                    {
                                        icon.AddContent(81, "mdi-minus-circle");
                                    }));
                                    container.CloseComponent();
                                }
                            }
                            else
                            {
                                container.OpenComponent<MIcon>(82);
                                container.AddComponentParameter(83, "Color", "error");
                                container.AddAttribute(84, "ChildContent", (RenderFragment)(icon =>
                                {
                                    icon.AddContent(85, "mdi-check-circle");
                                }));
                                container.CloseComponent();
                            }
                            container.CloseElement();
                            container.CloseElement();
                        }
                        container.CloseElement();
                    }
                }
                else
                {
                    container.AddMarkupContent(86, "<div>未查询到可退票的行程</div>");
                }
            }));
            sheet.CloseComponent();
            sheet.CloseElement();

            // The footer and its next-step button appear only when there are trips to pick from,
            // which keeps `NextStep` from running with a null model.
            if (model != null && model.Trips.Count > 0)
            {
                sheet.OpenComponent<MFooter>(87);
                sheet.AddAttribute(88, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<MButton>(89);
                    footer.AddComponentParameter(90, "Rounded", true);
                    footer.AddComponentParameter(91, "Block", true);
                    footer.AddComponentParameter(92, "Color", "error");
                    footer.AddComponentParameter(93, "Dark", true);
                    footer.AddComponentParameter(94, "Class", "my-2");
                    footer.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextStep));
                    footer.AddAttribute(96, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(97, "下一步");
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
    /// Shows a confirm dialog that points the user to the phone hotline. The dialer is started only
    /// when the user confirms; otherwise the order's tickets are loaded and the sheet opens.
    /// </summary>
    private async Task OpenBottomSheet()
    {
        bool confirmed = await _popSvc.ConfirmAsync(param =>
        {
            param.Title = "线下退票提醒";
            param.Content = $"暂不支持线上退票，请先通过示例服务热线{PhoneHelper.ServicePhone}申请线下退票";
            param.OkText = "拨号";
            param.CancelText = "取消";
        });

        // Only a confirmed dialog dials. A cancelled one goes on to load the order.
        if (confirmed == true)
        {
            PhoneHelper.Call();
        }
        else
        {
            goToLoading = true;
            try
            {
                // If this call throws, the finally block still clears the spinner, but the sheet
                // does not open and the exception leaves the handler.
                var orderRes = await _orderApi.GetOrderDetail(OrderId);
                if (orderRes.Success)
                {
                    model = orderRes.Dto?.ToGoToRefundOrExchangeModel();
                }
                // Set even when the detail call fails. The sheet then shows whatever `model`
                // holds, which may be the empty-state message.
                bottomSheet = true;
            }
            finally
            {
                goToLoading = false;
            }
        }
    }


    /// <summary>
    /// The trip whose tickets are selected, or null when nothing is selected. It is rebuilt from
    /// the clicked trip on each add and cleared when the last ticket is removed.
    /// </summary>
    public SyveNo.Components.Pages.Flight.Models.ModelFlightGoToRefundOrExchangeCheckedRoute? CheckedRoute { get; set; } = null;
    /// <summary>
    /// Toggles one ticket's selection. Selecting a ticket from a different trip or segment than the
    /// current route is rejected with a warning toast, and no state changes. Because the callback
    /// is created with `this` as receiver, Blazor re-renders the component after the handler
    /// completes, which refreshes the icons.
    /// </summary>
    private async Task CheckTicket(ModelFlightGoToRefundOrExchange.GoToRefundOrExchangeTrip trip, ModelFlightGoToRefundOrExchange.GoToReundOrExchangeTicket ticket)
    {

        if (CheckedRoute != null)
        {
            // A route counts as the same only if both `TripKey` and `SegmentKey` match.
            if (CheckedRoute.TripKey != trip.Key || CheckedRoute.SegmentKey != trip.SegmentKey)
            {
                await _popSvc.ShowToast("相同行程方可一起退票", AlertTypes.Warning);
                return;
            }
        }


        // Tickets are matched by `TicketId`, so clicking an already selected ticket removes it
        // rather than adding a duplicate.
        var index = CheckedTickets.FindIndex(q => q.TicketId == ticket.TicketId);

        if (index >= 0)
        {
            CheckedTickets.RemoveAt(index);

            // When the last ticket is removed, the route is freed so that a ticket from any trip
            // can be picked next.
            if (CheckedTickets.Count == 0)
            {
                CheckedRoute = null;
            }
        }
        else
        {
            if (CheckedRoute == null || CheckedTickets.Count == 0 || trip.SegmentKey == CheckedRoute.SegmentKey)
            {
                // Replacing the route on every add is harmless here. Reaching this point means the
                // route is either empty or has the same trip and segment keys, so it is rebuilt
                // from the same trip.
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
                    Segments = trip.Segments,
                };
                // Copies the ticket fields the refund page needs, including approval data, into a
                // separate selection object rather than keeping the ticket itself.
                CheckedTickets.Add(new ModelFlightGoToRefundOrExchangeCheckedTicket
                {
                    PassengerName = ticket.PassengerName,
                    UserId = ticket.UserId,
                    UserOrganizationId = ticket.UserOrganizationId,
                    TicketId = ticket.TicketId,
                    Key = ticket.Key,
                    TicketNo = ticket.TicketNO,
                    CabinCode = "",
                    ApprovalId = ticket.ApprovalId,
                    ApprovalNo = ticket.ApprovalNo,
                    FareBasisCode = ticket.FareBasisCode,
                });
            }
            else
            {
                await _popSvc.ShowToast("相同行程方可一起退票", AlertTypes.Warning);
            }
        }
    }


    /// <summary>
    /// Set just before navigating to the refund page, so `OnLocationChanging` lets that navigation
    /// through even though the sheet is still open.
    /// </summary>
    private bool isNextStep = false;

    /// <summary>
    /// Validates the selection, runs `GetControls`, publishes the refund request to `flightState`,
    /// and navigates. The progress circle is shown for the whole method and hidden in finally on
    /// every exit path, including early returns. Any exception becomes a generic toast.
    /// </summary>
    private async Task NextStep()
    {
        try
        {
            _popSvc.ShowProgressCircular();


            // `CheckedRoute` and `CheckedTickets` are normally set or cleared together by
            // `CheckTicket`. Both are tested here to guard the request construction below.
            if (CheckedRoute == null || CheckedTickets.Count == 0)
            {
                await _popSvc.ShowToast("未选择待退票行程", AlertTypes.Warning);
                return;
            }
            else
            {
                // `GetControls` shows its own toast on failure, so this only needs to stop.
                if (!await GetControls())
                {
                    return;
                }
                // The refund page reads this request from the shared state container. Passing
                // `CheckedRoute` and the `CheckedTickets` list puts the same objects into the
                // request.
                flightState.RefundRq = new ModelExchangeOrRefundReq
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
                    SourceDepartureTime = CheckedRoute.DepartureTime
                };
                isNextStep = true;
                // The arguments are forceLoad false and replace false: an in-app navigation that
                // adds a history entry. It passes through `OnLocationChanging` with `isNextStep`
                // already true.
                _navManager.NavigateTo("/flight-refund", false, false);
            }

        }
        catch (Exception)
        {
            await _popSvc.ShowToast("未知错误", AlertTypes.None);
        }
        finally
        {
            _popSvc.HideProgressCircular();
        }
    }

    private ModelUserInfo? userInfo;

    /// <summary>
    /// Returns false after showing a warning toast when the user info, the current organization, or
    /// the domestic flight control config is missing. Only orders whose travel mode is 因公 need the
    /// organization and config. For any other mode, a found user is enough.
    /// </summary>
    private async Task<bool> GetControls()
    {
        userInfo = await _userSvc.GetUserInfo(false);
        if (userInfo == null)
        {
            await _popSvc.ShowToast("未获取到员工信息", AlertTypes.Warning);
            return false;
        }

        if (model != null && model.TravelMode == EnumTravelMode.因公)
        {
            // The shared search state is reset before the organization and config checks, so it is
            // cleared even when a later check fails.
            flightState.SearchRq = new FlightSearchRqModel();
            flightState.SearchRss = [];

            if (userInfo.CurrentOrganization == null)
            {
                await _popSvc.ShowToast("未获取到员工当前组织信息，请联系管理员 ", AlertTypes.Warning);
                return false;
            }

            // The control config is looked up by the current organization's settlement entity, and
            // the result is stored in `flightState.ControlInfo` for the refund flow.
            var configRes = await _flightControlApi.GetDomesticFlightControl(userInfo.CurrentOrganization.SettlementEntityId);

            // A failed call and a successful call with no config both end with the same warning
            // and a false result.
            if (configRes.Success == false)
            {
                await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                return false;
            }

            if (configRes.Dto?.Config == null)
            {
                await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                return false;
            }
            else
            {
                flightState.ControlInfo = configRes.Dto.Config;
            }
        }

        return true;
    }

    protected override void OnInitialized()
    {
        // Re-renders whenever the shared flight state raises `OnChange`. `Dispose` removes this
        // handler so the container does not keep calling a disposed component.
        flightState.OnChange += StateHasChanged;
    }

    private IDisposable? registration;

    /// <summary>
    /// The location-changing handler is registered once, on the first render. The returned
    /// registration is kept so `Dispose` can remove it.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            registration =
                _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    /// <summary>
    /// While the sheet is open and the user has not pressed next, any navigation, such as the
    /// browser back button, is cancelled and only closes the sheet. `StateHasChanged` is needed
    /// because this is not a UI event callback, so Blazor would not re-render on its own.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        if (bottomSheet && !isNextStep)
        {
            bottomSheet = false;
            context.PreventNavigation();
            StateHasChanged();
        }
        return ValueTask.CompletedTask;

    }

    /// <summary>
    /// Both undo steps are needed: the navigation handler registration and the state-change
    /// subscription.
    /// </summary>
    public void Dispose()
    {
        registration?.Dispose();
        flightState.OnChange -= StateHasChanged;
    }
}
