/*
 * Renders a flight-rescheduling page: it shows the original order, route and passengers from the
 * shared FlightStateContainer, collects a new departure date and a reason, and starts a search for
 * replacement flights. OnInitialized subscribes to the container's OnChange so outside changes
 * re-render the page, and Dispose removes that subscription. OnInitializedAsync clears earlier
 * search data, loads the user and the domestic control config into the container, and disables the
 * search button when any required piece is missing. GoToExchangeFlightSearch checks the date and
 * reason, builds a single search leg, fetches per-traveller standards for 因公 orders and then
 * navigates to the result list.
 */
using BlazorComponent;
using ClientApi.Order;
using ClientApi.Config;
using Commom;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Components.Shared.Basic;
using SyveNo.Components.Shared.Com;
using SyveNo.Components.Shared.Form;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Masa.Blazor.Popup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shares.Dtos.Client;
using Shares.Dtos.DM;

using static Shares.Dtos.DM.DtoFlightExchangeRouteRequest;

namespace SyveNo.Components.Pages.Flight
{
    /// <summary>
    /// The route takes no parameters, so all input comes from the injected FlightStateContainer.
    /// The render code reads ExchangeRq and its CheckedRoute without null checks, so both must be
    /// filled before this page is reached.
    /// </summary>
    [Authorize]
    [Route("/flight/exchange_choose_date")]
    public class ExchangeChooseDate : ComponentBase, IDisposable
    {
        [Inject]
        FlightStandardApi _flightStandardApi { get; set; }
        [Inject]
        UserService _userSvc { get; set; }
        [Inject]
        FlightControlApi _flightControlApi { get; set; }
        [Inject]
        ApprovalApi _approvalApi { get; set; }
        [Inject]
        NavigationManager _navManager { get; set; }
        /// <summary>
        /// Shared with other flight pages. This component reads and writes ExchangeRq, resets
        /// SearchRq and SearchRss, and stores ControlInfo for the standards check made before
        /// navigation.
        /// </summary>
        [Inject]
        FlightStateContainer flightState { get; set; }
        [Inject]
        IJSRuntime _js { get; set; }
        [Inject]
        IPopupService _popSvc { get; set; }


        /// <summary>
        /// Stays null until OnInitializedAsync loads it, and also when that lookup returns nothing.
        /// </summary>
        ModelUserInfo? userInfo;
        /// <summary>
        /// Set to true by every failure path in OnInitializedAsync and never set back to false
        /// here, so a disabled search button stays disabled for the life of this component.
        /// </summary>
        bool btnSearchDisabled;

        /// <summary>
        /// The render tree is built by hand. The integer passed to each builder call is a sequence
        /// number that Blazor's diff uses to match call sites between renders, so each call keeps a
        /// fixed number. Repeating the same numbers inside a loop is expected, because each
        /// iteration runs the same call sites.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MToolbar>(0);
            builder.AddComponentParameter(1, "App", true);
            builder.AddComponentParameter(2, "Dense", true);
            builder.AddComponentParameter(3, "Elevation", (StringNumber)0);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MButton>(5);
                toolbar.AddComponentParameter(6, "Icon", true);
                // Goes back through the browser's history.back over JS interop, so the target is
                // whatever page the browser history holds and not a fixed route.
                toolbar.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _js.InvokeVoidAsync("history.back"); }));
                toolbar.AddAttribute(8, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MIcon>(9);
                    button.AddAttribute(10, "ChildContent", (RenderFragment)(icon => icon.AddContent(11, "mdi-chevron-left")));
                    button.CloseComponent();
                }));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MSpacer>(13);
                toolbar.CloseComponent();
                toolbar.OpenComponent<MToolbarTitle>(15);
                toolbar.AddAttribute(16, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(17, "选择改期日期和原因")));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MSpacer>(19);
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();

            // When the container is missing, only the toolbar is rendered, and the main content
            // and the footer search button are skipped.
            if (flightState == null)
            {
                return;
            }

            builder.OpenComponent<MMain>(20);
            builder.AddComponentParameter(21, "style", "height: calc(100vh - 96px); overflow-y: scroll; background:#eeeeee  ");
            builder.AddComponentParameter(22, "Class", "");
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(main =>
            {
                main.OpenComponent<MContainer>(24);
                main.AddAttribute(25, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MCard>(26);
                    container.AddComponentParameter(27, "Elevation", (StringNumber)0);
                    container.AddAttribute(28, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MCardTitle>(29);
                        card.AddAttribute(30, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(31, "原订单信息")));
                        card.CloseComponent();
                        card.OpenComponent<MCardText>(33);
                        card.AddAttribute(34, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddMarkupContent(35, "订单号：");
                            text.AddContent(36, flightState.ExchangeRq.OrderNo);
                            text.AddMarkupContent(37, " <br>类型：");
                            // TravelMode is an enum, so AddContent shows its member name, for
                            // example 因公.
                            text.AddContent(38, flightState.ExchangeRq.TravelMode);
                        }));
                        card.CloseComponent();
                    }));
                    container.CloseComponent();

                    container.OpenComponent<MCard>(40);
                    container.AddComponentParameter(41, "Elevation", (StringNumber)0);
                    container.AddComponentParameter(42, "Class", "mt-3");
                    container.AddAttribute(43, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MCardTitle>(44);
                        card.AddAttribute(45, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(46, "改期前行程和乘客")));
                        card.CloseComponent();
                        card.OpenComponent<MCardText>(48);
                        card.AddAttribute(49, "ChildContent", (RenderFragment)(text =>
                        {
                            var rq = flightState.ExchangeRq;
                            text.OpenElement(50, "div");
                            text.AddAttribute(51, "style", "background:#fafafa; padding:10px; border-radius:5px;");

                            text.OpenElement(52, "h4");
                            text.OpenComponent<MChip>(53);
                            text.AddComponentParameter(54, "Dark", true);
                            text.AddComponentParameter(55, "Color", "orange");
                            text.AddComponentParameter(56, "XSmall", true);
                            text.AddComponentParameter(57, "Style", "padding:0 3px;border-radius:3px;");
                            text.AddComponentParameter(58, "Class", "mr-2");
                            text.AddAttribute(59, "ChildContent", (RenderFragment)(chip => chip.AddMarkupContent(60, "行程")));
                            text.CloseComponent();
                            // Builds the departure header from one DateTime. For example, 5 March
                            // at 14:30 renders as "03月05日", then the weekday text from DateHelper,
                            // then "14:30" in 24-hour form.
                            text.AddContent(61, rq.SourceDepartureTime.ToString("MM月dd日"));
                            text.AddContent(62, " ");
                            text.AddContent(63, Common.DateHelper.ToChineseString(rq.SourceDepartureTime.DayOfWeek));
                            text.AddContent(64, " ");
                            text.AddContent(65, rq.SourceDepartureTime.ToString("HH:mm"));
                            text.AddMarkupContent(66, " 出发 ");
                            text.CloseElement();

                            text.OpenElement(68, "div");
                            text.AddAttribute(69, "style", "padding-left:34px;");
                            text.AddContent(70, rq.FlightNO);
                            text.AddContent(71, " ");
                            text.AddContent(72, rq.DepartureCityName);
                            text.AddContent(73, " (");
                            text.AddContent(74, rq.DepartureCityCode);
                            text.AddContent(75, ") - ");
                            text.AddContent(76, rq.ArrivalCityName);
                            text.AddContent(77, " (");
                            text.AddContent(78, rq.ArrivalCityCode);
                            text.AddMarkupContent(79, ")");

                            text.OpenElement(80, "div");
                            // Renders one block for each checked ticket. The approval number and
                            // its extra line break appear only when ApprovalNo is not null or
                            // whitespace.
                            foreach (var ticket in rq.CheckedTickets)
                            {
                                text.AddContent(81, ticket.PassengerName);
                                text.AddMarkupContent(82, "<br>");
                                text.OpenElement(83, "span");
                                text.AddAttribute(84, "class", "ticketNo mr-3");
                                text.AddMarkupContent(85, "票号：");
                                text.AddContent(86, ticket.TicketNo);
                                text.CloseElement();
                                if (!string.IsNullOrWhiteSpace(ticket.ApprovalNo))
                                {
                                    text.AddMarkupContent(87, "<br>");
                                    text.OpenElement(88, "span");
                                    text.AddAttribute(89, "class", "ticketNo mr-3");
                                    text.AddMarkupContent(90, "申请单号：");
                                    text.AddContent(91, ticket.ApprovalNo);
                                    text.CloseElement();
                                }
                                text.AddMarkupContent(92, "<br>");
                            }
                            text.CloseElement();

                            // Segment checkboxes appear only for routes with two or more segments.
                            // A single-segment route shows none and leaves each segment's
                            // NeedChange as it was.
                            if (rq.CheckedRoute.Segments.Count > 1)
                            {
                                text.AddMarkupContent(93, "<h4>多段可选择改期行程</h4>");
                                foreach (var segment in rq.CheckedRoute.Segments)
                                {
                                    text.OpenElement(94, "div");
                                    text.OpenComponent<SCheck>(95);
                                    text.AddComponentParameter(96, "value", segment.NeedChange);
                                    // Each foreach iteration has its own segment variable, so
                                    // every checkbox's callback writes NeedChange on its own
                                    // segment. The flag lives in the shared state, so it remains
                                    // after this page is left.
                                    text.AddComponentParameter(97, "valueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { segment.NeedChange = value; }));
                                    text.AddAttribute(98, "ChildContent", (RenderFragment)(check =>
                                    {
                                        check.AddContent(99, segment.DepartureAirport);
                                        check.AddContent(100, " - ");
                                        check.AddContent(101, segment.ArrivalAirport);
                                        check.AddContent(102, " ");
                                        check.AddContent(103, segment.DepartureTime);
                                    }));
                                    text.CloseComponent();
                                    text.CloseElement();
                                }
                            }
                            // These two closes end the padding-left route div and then the outer
                            // grey background div opened at the start of this card text.
                            text.CloseElement();
                            text.CloseElement();
                        }));
                        card.CloseComponent();
                    }));
                    container.CloseComponent();

                    container.OpenComponent<MCard>(105);
                    container.AddComponentParameter(106, "Elevation", (StringNumber)0);
                    container.AddComponentParameter(107, "Class", "mt-3");
                    container.AddAttribute(108, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MCardTitle>(109);
                        card.AddAttribute(110, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(111, "请选择")));
                        card.CloseComponent();
                        card.OpenComponent<MCardText>(113);
                        card.AddComponentParameter(114, "Class", "SFormRowContainer");
                        card.AddAttribute(115, "ChildContent", (RenderFragment)(text =>
                        {
                            text.OpenComponent<SFormRow>(116);
                            text.AddComponentParameter(117, "label", "改期日期");
                            text.AddComponentParameter(118, "labelWidth", "80px");
                            text.AddComponentParameter(119, "required", true);
                            text.AddAttribute(120, "ChildContent", (RenderFragment)(row =>
                            {
                                row.OpenComponent<ComDatePicker>(121);
                                // The picker is limited to the request's minDate and maxDate. The
                                // search handler still checks the chosen date against today, so a
                                // past date allowed by Min is still rejected.
                                row.AddComponentParameter(122, "Min", flightState.ExchangeRq.minDate);
                                row.AddComponentParameter(123, "Max", flightState.ExchangeRq.maxDate);
                                row.AddComponentParameter(124, "Value", flightState.ExchangeRq.ExchangeDepartureDate);
                                // The chosen date is written straight into the shared request. The
                                // EventCallback created with this component as receiver triggers
                                // its re-render.
                                row.AddComponentParameter(125, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, (DateOnly? value) => { flightState.ExchangeRq.ExchangeDepartureDate = value; }));
                                row.CloseComponent();
                            }));
                            text.CloseComponent();

                            text.OpenComponent<SBasicConfigKVBottomSelect>(127);
                            text.AddComponentParameter(128, "Label", "改期原因");
                            text.AddComponentParameter(129, "Placeholder", "请选择改期原因");
                            text.AddComponentParameter(130, "LabelWidth", "80px");
                            // The key selects the basic-config list that supplies the options. The
                            // chosen option is stored as a string in ExchangeRq.Reason, which the
                            // search handler requires to be non-blank.
                            text.AddComponentParameter(131, "BasicConfigKey", "jpgqyy");
                            text.AddComponentParameter(132, "Required", true);
                            text.AddComponentParameter(133, "value", flightState.ExchangeRq.Reason);
                            text.AddComponentParameter(134, "valueChanged", EventCallback.Factory.Create<string>(this, (string value) => { flightState.ExchangeRq.Reason = value; }));
                            text.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    container.CloseComponent();

                    container.OpenComponent<MCard>(136);
                    container.AddComponentParameter(137, "Elevation", (StringNumber)0);
                    container.AddComponentParameter(138, "Class", "mt-3");
                    container.AddAttribute(139, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MCardTitle>(140);
                        card.AddAttribute(141, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(142, "温馨提示")));
                        card.CloseComponent();
                        card.OpenComponent<MCardText>(144);
                        card.AddAttribute(145, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(146, "1、如果客票成功改期，则行李额以改期后客票规则为准<br>2、请如实选择改期原因，否则可能会影响航空公司审核")));
                        card.CloseComponent();
                    }));
                    container.CloseComponent();
                }));
                main.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MFooter>(147);
            builder.AddComponentParameter(148, "App", true);
            builder.AddAttribute(149, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<MButton>(150);
                footer.AddComponentParameter(151, "Block", true);
                footer.AddComponentParameter(152, "Rounded", true);
                footer.AddComponentParameter(153, "Color", "orange");
                footer.AddComponentParameter(154, "Dark", true);
                footer.AddComponentParameter(155, "Depressed", true);
                footer.AddComponentParameter(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToExchangeFlightSearch));
                // Follows btnSearchDisabled, which only OnInitializedAsync changes, to block
                // searches when user, organisation or control data could not be loaded.
                footer.AddComponentParameter(157, "Disabled", btnSearchDisabled);
                footer.AddAttribute(158, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(159, "查询改期航班")));
                footer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor calls this after OnInitialized, so the OnChange subscription is already in place.
        /// The steps run in order, and each required step stops the method early when it fails.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            StatusBarHelper.SetTransBar();
            // The finally block hides this indicator on every path, including early returns and
            // caught exceptions.
            _popSvc.ShowProgressCircular();
            try
            {
                // Clears any search request and results left from an earlier flow, so later pages
                // cannot pick up stale flights before a new search is built.
                flightState.SearchRq = new FlightSearchRqModel();
                flightState.SearchRss = new List<FlightSearchRsModel>();
                userInfo = await _userSvc.GetUserInfo();
                // Missing user data disables the button and stops. The organisation and
                // control-config checks below follow the same pattern.
                if (userInfo == null)
                {
                    this.btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到账户信息 ", AlertTypes.Warning);
                    return;
                }
                if (userInfo.CurrentOrganization == null)
                {
                    this.btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到员工当前组织信息，请联系管理员 ", AlertTypes.Warning);
                    return;
                }
                // Looks up the control config by the organisation's SettlementEntityId, not its
                // Id. The approver rule below uses the Id.
                var resConfigControl = await _flightControlApi.GetDomesticFlightControl(userInfo.CurrentOrganization.SettlementEntityId);
                // The null-conditional operator covers both a null Dto and a null Config, so a
                // successful response without config still counts as a failure.
                if (!resConfigControl.Success || resConfigControl.Dto?.Config == null)
                {
                    this.btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                    return;
                }
                // Later read by GoToExchangeFlightSearch for NoStandardBooking. Because of that,
                // the standards check depends on this step having succeeded.
                flightState.ControlInfo = resConfigControl.Dto.Config;

                // Unlike the checks above, a failed approver-rule lookup only shows its message
                // and leaves the search button enabled.
                var resApproverRule = await _approvalApi.GetApproverRule(Shares.Enums.EnumApprovalOrderType.出差申请, userInfo.CurrentOrganization.Id);
                if (!resApproverRule.Success)
                {
                    await _popSvc.ShowToast(resApproverRule.Message, AlertTypes.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while loading disables the search button and shows the
                // exception message.
                this.btnSearchDisabled = true;
                await _popSvc.ShowToast(ex.Message, AlertTypes.Warning);
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }

            // Runs only when the try block finishes or the catch handles an exception, because
            // early returns leave the method after the finally block. Blazor re-renders after this
            // task completes in every case.
            StateHasChanged();
        }
        /// <summary>
        /// Validates the input, replaces SearchRss with one leg from the original departure city to
        /// the original arrival city on the new date, and checks travel standards. It navigates
        /// only when every check passes, and each failure shows a toast and leaves the page in
        /// place.
        /// </summary>
        async Task GoToExchangeFlightSearch()
        {
            // The null check comes first, so a missing date never reaches the comparison. Today
            // counts as valid and earlier days are rejected. For example, if today is the 10th,
            // the 10th is accepted and the 9th is refused. The check uses the local clock.
            if (!flightState.ExchangeRq.ExchangeDepartureDate.HasValue || flightState.ExchangeRq.ExchangeDepartureDate < DateOnly.FromDateTime(DateTime.Now))
            {
                await _popSvc.ShowToast("无效的改期日期", AlertTypes.None);
                return;
            }
            if (string.IsNullOrWhiteSpace(flightState.ExchangeRq.Reason))
            {
                await _popSvc.ShowToast("请先选择改期原因", AlertTypes.None);
                return;
            }
            // A fresh list with a single leg at Index 0 replaces any earlier results. The
            // segments' NeedChange flags are not read here, so the leg always spans the request's
            // departure and arrival cities.
            flightState.SearchRss = new List<FlightSearchRsModel>();
            flightState.SearchRss.Add(new FlightSearchRsModel());
            flightState.SearchRss[0].Departure = new() { CityCode = flightState.ExchangeRq.DepartureCityCode, CityName = flightState.ExchangeRq.DepartureCityName };
            flightState.SearchRss[0].Arrive = new() { CityCode = flightState.ExchangeRq.ArrivalCityCode, CityName = flightState.ExchangeRq.ArrivalCityName };
            flightState.SearchRss[0].DepartureDate = flightState.ExchangeRq.ExchangeDepartureDate.Value;
            flightState.SearchRss[0].Index = 0;


            List<Task> tasks = new();

            // Per-traveller standards are fetched only for 因公 orders. For other modes the task
            // list stays empty, and the wait below returns true at once.
            if (flightState.ExchangeRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                // Each ticket gets its own Task.Run, so the lookups run concurrently, and each one
                // writes only its own ticket's FlightStandards. Tickets with no
                // UserOrganizationId, and lookups that fail or return no config, leave
                // FlightStandards as it was.
                flightState.ExchangeRq.CheckedTickets.ForEach(checkedTicket =>
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        if (checkedTicket.UserOrganizationId != null)
                        {
                            var resStandard = await _flightStandardApi.GetDomesticFlightStandard(checkedTicket.UserOrganizationId.Value);
                            if (resStandard.Success && resStandard.Dto != null && resStandard.Dto.Config != null)
                            {
                                checkedTicket.FlightStandards = resStandard.Dto.Config;
                            }
                        }
                    }));
                });
            }

            // Waits at most 20 seconds for all lookups together without blocking the renderer. If
            // any lookup is still running then, or one has thrown, the search is cancelled.
            var lookups = Task.WhenAll(tasks);
            // A lookup that times out is not stopped. It can still set its ticket's standards
            // after the warning has been shown.
            if (await Task.WhenAny(lookups, Task.Delay(20 * 1000)) != lookups || lookups.IsFaulted)
            {
                await _popSvc.ShowToast("未能成功获取所有人员的差旅标准，查询被终止，请稍候再试 ", AlertTypes.Warning);
                return;
            }

            // Only 因公 orders are blocked, and only when NoStandardBooking is false. In that case
            // every checked ticket must have at least one standard. For example, with three
            // travellers and one empty list, the reschedule is refused.
            if (flightState.ExchangeRq?.TravelMode == Shares.Enums.EnumTravelMode.因公 && flightState?.ControlInfo.NoStandardBooking == false && flightState.ExchangeRq.CheckedTickets.Any(q => q.FlightStandards == null || q.FlightStandards.Count == 0))
            {
                await _popSvc.ShowToast("部分出行人员未获取到差旅标准，不允许改期，请先联系管理员补齐出行人差旅标准 ", AlertTypes.Warning);
                return;
            }

            // A new Guid in the path gives every search a different URL. The search data itself
            // travels through flightState.
            _navManager.NavigateTo("/exchange-flight-list/" + Guid.NewGuid());
        }

        /// <summary>
        /// Re-renders this page whenever another part of the app raises OnChange on the shared
        /// container. Dispose removes the handler added here.
        /// </summary>
        protected override void OnInitialized()
        {
            flightState.OnChange += StateHasChanged;
        }

        public void Dispose()
        {
            // Without this removal, the container would keep a reference to this component and
            // keep calling its StateHasChanged after the page is gone.
            flightState.OnChange -= StateHasChanged;
        }
    }
}
