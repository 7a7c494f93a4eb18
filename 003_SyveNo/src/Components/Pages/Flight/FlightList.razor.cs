/*
 * Shows the flight results for one route of a trip, while booking or while searching replacement
 * flights for an exchange, and lets the user change the date, sort, filter and open a route's
 * cabins. State lives in the shared FlightStateContainer: SearchRq holds trip type and date range,
 * and each SearchRss entry holds a route's date, cities, cached results (Rets) and fetch time.
 * After the first render, mQueryFlight runs the booking or exchange query for the URL's route and
 * fills the filter options. The render then lists each result that passes the filters, and a click
 * hands it to DialogCabinList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyveNo.Libraries;
using SyveNo.State;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Masa.Blazor;
using BlazorComponent;
using MiroNex.Order;
using MiroNex.Provider;
using Shares.Dtos.DM;
using Common;
using SyveNo.Components.Shared.Com;
using SyveNo.Components.Pages.Flight.Com;

namespace SyveNo.Components.Pages.Flight
{
    /// <summary>
    /// Two routes reach this page. The booking route carries a route index, while the exchange
    /// route has none, so index keeps its default of 0 there. Both carry the patch Guid, which is
    /// only passed on to the cabin dialog. Authorize is on the class, so both routes need a
    /// signed-in user.
    /// </summary>
    [Authorize, Route("/flight-list/{patch:guid}/{index:int}")]
    [Route("/exchange-flight-list/{patch:guid}")]
    public class FlightList : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set by the reference capture when ComFlightFilter renders. The filter button in the
        /// bottom bar calls mOpen on it, and both are drawn in the same branch of the render, so
        /// the button only exists once the reference can be set.
        /// </summary>
        SyveNo.Components.Pages.Flight.Com.ComFlightFilter refComFlightFilter;
        /// <summary>
        /// Used for two things: IsBookOperate reads the current URL, and both query methods send
        /// the user to /flight-search when no route state exists to query.
        /// </summary>
        [Inject] private NavigationManager _navManager { get; set; }
        /// <summary>
        /// Only mBack uses this, to run history.back in the browser.
        /// </summary>
        [Inject] private IJSRuntime _js { get; set; }
        /// <summary>
        /// Shows the toasts: the five-minute refresh notice, the out-of-range date message and the
        /// message of any exception raised during a query.
        /// </summary>
        [Inject] IPopupService _popSvc { get; set; }

        /// <summary>
        /// Serves the exchange search (FlightExchangeSearch); the flight API below serves the
        /// booking search (GetFlightList).
        /// </summary>
        [Inject] private OrderApi _orderApi { get; set; }
        [Inject] private FlightApi _flightApi { get; set; }
        /// <summary>
        /// Shared across pages. This page reads SearchRq (TripType, minDate, maxDate) and
        /// ExchangeRq, and writes into SearchRss in place (dates, Rets, TimeStamp), so other
        /// components reading the same container see those changes too.
        /// </summary>
        [Inject] FlightStateContainer flightState { get; set; }

        /// <summary>
        /// Route index from the booking URL. It is read once, on the first render, to pick the
        /// SearchRss entry; later date changes and sorts use the routeIndex field instead.
        /// </summary>
        [Parameter] public int index { get; set; }
        /// <summary>
        /// Passed unchanged to DialogCabinList.Show with every route click.
        /// </summary>
        [Parameter] public Guid patch { get; set; }
        /// <summary>
        /// Number of routes in the trip, set by SetParametersAsync: 1 when TripType is 单程
        /// (one-way), 2 for anything else. The first query copies it into routeCount, which then
        /// goes to the cabin dialog.
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// True only on the booking route. The match needs a slash before "flight", so
        /// "/flight-list/x/1" gives true while "/exchange-flight-list/x" gives false, its "flight"
        /// being preceded by a hyphen. It is evaluated afresh on every render and query.
        /// </summary>
        public bool IsBookOperate { get => _navManager.Uri.Contains("/flight-list/"); }

        /// <summary>
        /// Set by the reference capture when the main area renders. Every route card's click calls
        /// Show on it; the cards only exist after a render, so the reference is already captured
        /// when one is clicked.
        /// </summary>
        DialogCabinList refDialogCabinList;
        /// <summary>
        /// Last confirmed departure date of the current route, which ModalCancel restores when the
        /// user backs out of the date picker. It starts as today and is overwritten by every query
        /// that finds the route.
        /// </summary>
        DateOnly prevDate = DateOnly.FromDateTime(DateTime.Now);
        /// <summary>
        /// Lowest Amount among the current route's results, or 0 when there are none. Both query
        /// methods recompute it and it is passed to the cabin dialog with each route click.
        /// </summary>
        decimal dayLowAmount;
        /// <summary>
        /// Starts true, so the first render shows the skeleton and disables the date, sort and
        /// filter controls until the first query ends. mQueryFlight sets it again around every
        /// later query.
        /// </summary>
        bool pageLoading = true;

        /// <summary>
        /// Index of the SearchRss entry the page shows and queries. It stays 0 until the first
        /// mQueryFlight copies in the index parameter, so the first render always reads entry 0.
        /// </summary>
        int routeIndex;
        /// <summary>
        /// Route count handed to the cabin dialog; set from count by the first query and then
        /// carried unchanged by the date buttons and dialog.
        /// </summary>
        int routeCount;

        /// <summary>
        /// Builds the page from the shared state on every render. Nothing is drawn while routeIndex
        /// is not below the SearchRss count; a null SearchRss counts as 0, so 0 &lt; 0 is false and
        /// the page stays blank until the first query redirects to /flight-search.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (this.routeIndex < (flightState.SearchRss?.Count ?? 0))
            {
                // Top bar: back button, the title with the departure city, a trip chip and the
                // arrival city, and a home button linking to "/".
                __builder.OpenComponent<MToolbar>(0);
                __builder.AddAttribute(1, "Dark", true);
                __builder.AddAttribute(2, "Color", "primarybg");
                __builder.AddAttribute(3, "Dense", true);
                __builder.AddAttribute(4, "Elevation", (BlazorComponent.StringNumber)0);
                __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<MButton>(6);
                    __builder2.AddAttribute(7, "Icon", true);
                    // Back goes through browser history, so it returns to whichever page opened
                    // this one rather than to a fixed address.
                    __builder2.AddAttribute(8, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(mBack)));
                    __builder2.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MIcon>(10);
                        __builder3.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(12, "mdi-chevron-left");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(13, "\r\n         ");
                    __builder2.OpenComponent<MSpacer>(14);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(15, "\r\n         ");
                    __builder2.OpenComponent<MToolbarTitle>(16);
                    __builder2.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(18, "span");
                        __builder3.AddAttribute(19, "style", "font-size:14px;");
                        // Each step is null-conditional, so a missing Departure or city name
                        // renders as empty text instead of throwing.
                        __builder3.AddContent(20, flightState.SearchRss?[routeIndex]?.Departure?.CityName);

                        // Chip choice: an exchange always shows 改期 (reschedule). A booking shows
                        // 单程 for a one-way trip, otherwise 去程 (outbound) on route 0 and 回程
                        // (return) on any later route; a round trip opened at index 1 therefore
                        // shows 回程.
                        if (this.IsBookOperate)
                        {
                            if (flightState.SearchRq?.TripType == "单程")
                            {
                                __builder3.OpenComponent<MChip>(21);
                                __builder3.AddAttribute(22, "Class", "mx-2");
                                __builder3.AddAttribute(23, "Color", "orange");
                                __builder3.AddAttribute(24, "XSmall", true);
                                __builder3.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                    __builder4.AddMarkupContent(26, "\r\n                     单程\r\n                 ");
                                }
                                ));
                                __builder3.CloseComponent();
                            }
                            else if (this.routeIndex == 0)
                            {
                                __builder3.OpenComponent<MChip>(27);
                                __builder3.AddAttribute(28, "Class", "mx-2");
                                __builder3.AddAttribute(29, "Color", "orange");
                                __builder3.AddAttribute(30, "XSmall", true);
                                __builder3.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                    __builder4.AddMarkupContent(32, "\r\n                         去程\r\n                     ");
                                }
                                ));
                                __builder3.CloseComponent();
                            }
                            else
                            {
                                __builder3.OpenComponent<MChip>(33);
                                __builder3.AddAttribute(34, "Class", "mx-2");
                                __builder3.AddAttribute(35, "Color", "orange");
                                __builder3.AddAttribute(36, "XSmall", true);
                                __builder3.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                    __builder4.AddMarkupContent(38, "\r\n                         回程\r\n                     ");
                                }
                                ));
                                __builder3.CloseComponent();
                            }
                        }
                        else
                        {
                            __builder3.OpenComponent<MChip>(39);
                            __builder3.AddAttribute(40, "Class", "mx-2");
                            __builder3.AddAttribute(41, "Color", "orange");
                            __builder3.AddAttribute(42, "XSmall", true);
                            __builder3.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                __builder4.AddMarkupContent(44, "\r\n                     改期\r\n                 ");
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                        // Arrival city closes the title, after the chip, with the same
                        // null-conditional reads as the departure city.
                        __builder3.AddContent(45, flightState.SearchRss?[routeIndex]?.Arrive?.CityName);

                        __builder3.CloseElement();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(46, "\r\n        ");
                    __builder2.OpenComponent<MSpacer>(47);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(48, "\r\n        ");
                    __builder2.OpenComponent<MButton>(49);
                    __builder2.AddAttribute(50, "Icon", true);
                    __builder2.AddAttribute(51, "Href", "/");
                    __builder2.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MIcon>(53);
                        __builder3.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(55, "mdi-home-circle-outline");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                __builder.AddMarkupContent(56, "\r\n    ");
                // Date bar: previous-day button, the date dialog whose activator shows the route's
                // current date, and next-day button.
                __builder.OpenComponent<MSheet>(57);
                __builder.AddAttribute(58, "Color", "primary");
                __builder.AddAttribute(59, "style", " display: flex; height: 30px; line-height: 30px;");
                __builder.AddAttribute(60, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<MButton>(61);
                    __builder2.AddAttribute(62, "Small", true);
                    __builder2.AddAttribute(63, "Text", true);
                    __builder2.AddAttribute(64, "Dark", true);
                    __builder2.AddAttribute(65, "Style", "width:80px;");
                    __builder2.AddAttribute(66, "Class", "mr-5");
                    __builder2.AddAttribute(67, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(mPreDayQuery)));
                    // Disabled while loading or once the route date is on or before
                    // SearchRq.minDate. When SearchRq is null the lifted comparison against a null
                    // date is false, so only pageLoading can disable the button.
                    __builder2.AddAttribute(68, "Disabled", pageLoading || flightState.SearchRss[routeIndex].DepartureDate <= flightState.SearchRq?.minDate);
                    __builder2.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(70, "前一天");
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(71, "\r\n         ");
                    // Persistent keeps an outside click from closing the dialog, so it closes only
                    // through its two buttons, which keep the state and prevDate in step. It
                    // cannot be opened while loading.
                    __builder2.OpenComponent<MDialog>(72);
                    __builder2.AddAttribute(73, "Disabled", pageLoading);
                    __builder2.AddAttribute(74, "Persistent", true);
                    __builder2.AddAttribute(75, "Width", (BlazorComponent.StringNumber)290);
                    __builder2.AddAttribute(76, "Value", departureDateModal);
                    // Two-way binding of the dialog's open state to departureDateModal; the
                    // activator sets it true and ModalCancel or ModalOK set it false.
                    __builder2.AddAttribute(77, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<bool>(this, __value => departureDateModal = __value, departureDateModal)));
                    __builder2.AddAttribute(78, "ActivatorContent", (Microsoft.AspNetCore.Components.RenderFragment<BlazorComponent.ActivatorProps>)((context) => (__builder3) => {
                        __builder3.OpenElement(79, "div");
                        __builder3.AddAttribute(80, "style", "width:100%;min-width:140px; clear:both;");
                        // Spreads the activator attributes that the dialog passes in context onto
                        // this div, which is what lets a tap on the date text open the dialog.
                        __builder3.AddMultipleAttributes(81, context.Attrs);
                        __builder3.OpenElement(82, "div");
                        __builder3.AddAttribute(83, "style", "text-align:center;background:#fff; border-radius:20px;  overflow:hidden; width:140px;margin:0 auto; color:#333;");
                        __builder3.OpenComponent<MIcon>(84);
                        __builder3.AddAttribute(85, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(86, "mdi-calendar-range");
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(87, "\r\n                         ");
                        __builder3.AddContent(88, flightState.SearchRss?[routeIndex]?.DepartureDate);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    ));
                    __builder2.AddAttribute(89, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Min and Max come from SearchRq, so days outside its range cannot be
                        // picked. The picker writes into SearchRss[routeIndex].DepartureDate on
                        // every change, before any confirmation, so the state already holds the
                        // new date while the dialog is open.
                        __builder3.OpenComponent<MDatePicker<DateOnly>>(90);
                        __builder3.AddAttribute(91, "Min", flightState.SearchRq?.minDate);
                        __builder3.AddAttribute(92, "Max", flightState.SearchRq?.maxDate);
                        __builder3.AddAttribute(93, "Scrollable", true);
                        __builder3.AddAttribute(94, "Class", "MDatePicker");
                        __builder3.AddAttribute(95, "Value", flightState.SearchRss[routeIndex].DepartureDate);
                        __builder3.AddAttribute(96, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateOnly>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<System.DateOnly>(this, __value => flightState.SearchRss[routeIndex].DepartureDate = __value, flightState.SearchRss[routeIndex].DepartureDate)));
                        __builder3.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<MSpacer>(98);
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(99, "\r\n                     ");
                            __builder4.OpenComponent<MButton>(100);
                            __builder4.AddAttribute(101, "Text", true);
                            __builder4.AddAttribute(102, "Color", "primary");
                            // 关闭 (close) calls ModalCancel, which restores prevDate and runs no
                            // query.
                            __builder4.AddAttribute(103, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ModalCancel)));
                            __builder4.AddAttribute(104, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.AddMarkupContent(105, "\r\n        关闭\r\n      ");
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(106, "\r\n      ");
                            __builder4.OpenComponent<MButton>(107);
                            __builder4.AddAttribute(108, "Text", true);
                            __builder4.AddAttribute(109, "Color", "primary");
                            // 确定 (confirm) calls ModalOK, which keeps the picked date and forces a
                            // fresh query.
                            __builder4.AddAttribute(110, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ModalOK)));
                            __builder4.AddAttribute(111, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.AddMarkupContent(112, "\r\n        确定\r\n      ");
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(113, "\r\n         ");
                    __builder2.OpenComponent<MButton>(114);
                    __builder2.AddAttribute(115, "Small", true);
                    __builder2.AddAttribute(116, "Text", true);
                    __builder2.AddAttribute(117, "Dark", true);
                    __builder2.AddAttribute(118, "Style", "width:80px;");
                    __builder2.AddAttribute(119, "Class", "ml-5");
                    __builder2.AddAttribute(120, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(mNextDayQuery)));
                    // Mirror of the previous-day rule: disabled while loading or once the route
                    // date is on or after SearchRq.maxDate, and enabled when SearchRq is null
                    // unless loading.
                    __builder2.AddAttribute(121, "Disabled", pageLoading || flightState.SearchRss[routeIndex].DepartureDate >= flightState.SearchRq?.maxDate);
                    __builder2.AddAttribute(122, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(123, "后一天");
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                __builder.AddMarkupContent(124, "\r\n    ");
                __builder.OpenComponent<MSheet>(125);
                __builder.AddAttribute(126, "Color", "primary");
                __builder.AddAttribute(127, "style", " height: 4px; line-height: 4px;");
                __builder.CloseComponent();
                // Scrolling result area; its height is the viewport minus 126px taken by the bars
                // around it.
                __builder.OpenComponent<MMain>(128);
                __builder.AddAttribute(129, "style", "height: calc(100vh - 126px); overflow-y: scroll;  ");
                __builder.AddAttribute(130, "Class", "main-dmblue-bg");
                __builder.AddAttribute(131, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<MContainer>(132);
                    __builder2.AddAttribute(133, "Class", "mt-0 pt-0");
                    __builder2.AddAttribute(134, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(135, "div");
                        __builder3.AddAttribute(136, "class", "text-center");
                        // The skeleton block is always rendered and only hidden by display:none,
                        // so its ten placeholder rows appear again during every later query too.
                        __builder3.AddAttribute(137, "style", "display:" + (pageLoading ? "block" : "none"));

                        for (var i = 0; i < 10; i++)
                        {
                            __builder3.OpenComponent<MSkeletonLoader>(138);
                            __builder3.AddAttribute(139, "Class", "mt-2 mb-2");
                            __builder3.AddAttribute(140, "Elevation", (BlazorComponent.StringNumber)0);
                            __builder3.AddAttribute(141, "Loading", true);
                            __builder3.AddAttribute(142, "Type", "list-item-avatar-three-line");
                            __builder3.CloseComponent();
                        }

                        __builder3.CloseElement();

                        // Results are drawn only after loading. An empty SearchRss draws nothing
                        // here; a null or empty Rets for the route shows the empty-state component
                        // instead.
                        if (!pageLoading)
                        {
                            if (flightState.SearchRss?.Count > 0)
                            {
                                if (flightState.SearchRss?[routeIndex].Rets?.Count > 0)
                                {
                                    // Locals for the divider. directRouteCount counts routes with
                                    // at most one flight, and transferRouteCount counts
                                    // multi-flight routes.
                                    int directRouteCount = 0;
                                    int transferRouteCount = 0;
                                    // Each result first goes through the divider check, then the
                                    // filters. The divider is drawn once, at the first
                                    // multi-flight route: with no single-flight route before it,
                                    // the text says no direct flights were found and recommends
                                    // transfers; otherwise it says direct options are few. The
                                    // counts include routes that the filters later hide.
                                    foreach (var route in flightState.SearchRss?[routeIndex].Rets)
                                    {
                                        // A null or single-flight Flights list counts as direct
                                        // here, since a null Count compared with > 1 is false.
                                        if (route.Flights?.Count > 1)
                                        {
                                            transferRouteCount++;
                                            // Example: Flights counts 1, 1, 2, 3. The third route
                                            // makes transferRouteCount 1 with directRouteCount 2,
                                            // so the "few direct" divider is drawn before it; the
                                            // fourth makes transferRouteCount 2 and draws none.
                                            if (transferRouteCount == 1 && directRouteCount == 0)
                                            {
                                                __builder3.OpenComponent<MDivider>(143);
                                                __builder3.AddAttribute(144, "Center", true);
                                                __builder3.AddAttribute(145, "Dark", true);
                                                __builder3.AddAttribute(146, "Class", "pt-8 pm-3 noBg");
                                                __builder3.AddAttribute(147, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                    __builder4.AddMarkupContent(148, "未查询到直飞，推荐");
                                                    __builder4.AddMarkupContent(149, "<strong class=\"red--text text--lighten-1\">中转方案</strong>");
                                                }
                                                ));
                                                __builder3.CloseComponent();
                                            }
                                            else if (transferRouteCount == 1 && directRouteCount > 0)
                                            {
                                                __builder3.OpenComponent<MDivider>(150);
                                                __builder3.AddAttribute(151, "Center", true);
                                                __builder3.AddAttribute(152, "Dark", true);
                                                __builder3.AddAttribute(153, "Class", "py-3  noBg");
                                                __builder3.AddAttribute(154, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                    __builder4.AddMarkupContent(155, "直飞方案较少，以下为");
                                                    __builder4.AddMarkupContent(156, "<strong class=\"red--text text--lighten-1\">中转方案</strong>");
                                                }
                                                ));
                                                __builder3.CloseComponent();
                                            }
                                        }
                                        else
                                        {
                                            directRouteCount++;
                                        }

                                        // Filters combine with AND and each is off while its list
                                        // is empty; a route with null or empty Flights is never
                                        // drawn. The airline test uses the first flight's Airline,
                                        // the same field stored as the value in airlineOptions,
                                        // not the displayed airline name.
                                        if (route.Flights != null && route.Flights.Count > 0)
                                        {
                                            if (airlines.Count == 0 || airlines.Contains(route.Flights[0].Airline))
                                            {
                                                // Airport tests compare full airport names, before
                                                // the shortening done for display. mQueryFlight
                                                // pre-selects the searched airports, so these
                                                // filters start active.
                                                if (departureAirports.Count == 0 || departureAirports.Contains(route.DepartureAirportName))
                                                {
                                                    if (arrivalAirports.Count == 0 || arrivalAirports.Contains(route.ArrivalAirportName))
                                                    {
                                                        // Each times entry is a "start-end" pair of HHmm
                                                        // numbers, and a route passes if any pair holds its
                                                        // departure time, ends included. For "0600-1200" a
                                                        // 09:30 departure gives 600 <= 930 <= 1200 and
                                                        // passes; 12:01 gives 1201 and fails.
                                                        // Convert.ToInt32 drops leading zeros on both sides,
                                                        // so the comparison stays numeric.
                                                        if (times.Count == 0 || times.Any(time =>
                                                        {
                                                            var timeSplit = time.Split('-');
                                                            var departureTime = route.DepartureTime.ToString("HHmm");
                                                            if (Convert.ToInt32(timeSplit[0]) <= Convert.ToInt32(departureTime) && Convert.ToInt32(timeSplit[1]) >= Convert.ToInt32(departureTime))
                                                            {
                                                                return true;
                                                            }
                                                            return false;
                                                        }))
                                                        {
                                                            // Transfer and stopover switches: "filterZZ" keeps
                                                            // only single-flight routes, and "filterJT" drops a
                                                            // route whose first flight has at least one
                                                            // stopover, a null StopOver counting as none.
                                                            // continue skips to the next route without drawing
                                                            // anything for this one.
                                                            if (zzjt.Count != 0)
                                                            {
                                                                if (zzjt.Contains("filterZZ") && route.Flights.Count != 1)
                                                                {
                                                                    continue;
                                                                }
                                                                if (zzjt.Contains("filterJT"))
                                                                {
                                                                    if (route.Flights[0].StopOver is not null)
                                                                    {
                                                                        if (route.Flights[0].StopOver.Count != 0)
                                                                        {
                                                                            continue;
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // One card per route that passed. A click anywhere
                                                            // on it, except the transfer-details toggle, opens
                                                            // the cabin dialog with the mode, route index and
                                                            // count, the route key, patch, the day's low price
                                                            // and the route itself.
                                                            __builder3.OpenElement(157, "div");
                                                            __builder3.AddAttribute(158, "class", "oneRoute");
                                                            __builder3.AddAttribute(159, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => refDialogCabinList.Show(IsBookOperate, this.routeIndex, this.routeCount, route.Key, patch, dayLowAmount, route)));
                                                            __builder3.OpenElement(160, "div");
                                                            __builder3.AddAttribute(161, "class", "main");
                                                            // A single flight shows its airline logo; any
                                                            // transfer route shows an orange avatar marked 转
                                                            // (transfer) instead.
                                                            if (route.Flights.Count == 1)
                                                            {
                                                                __builder3.OpenElement(162, "img");
                                                                __builder3.AddAttribute(163, "src", route.Flights[0].AirlineSrc);
                                                                __builder3.AddAttribute(164, "class", "airlinePic");
                                                                __builder3.CloseElement();
                                                            }
                                                            else
                                                            {
                                                                __builder3.OpenComponent<MAvatar>(165);
                                                                __builder3.AddAttribute(166, "Color", "orange");
                                                                __builder3.AddAttribute(167, "Size", (BlazorComponent.StringNumber)20);
                                                                __builder3.AddAttribute(168, "Style", "margin-right:10px;");
                                                                __builder3.AddAttribute(169, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                                    __builder4.AddMarkupContent(170, "<span class=\"white--text\" style=\"font-weight:bold;\">转</span>");
                                                                }
                                                                ));
                                                                __builder3.CloseComponent();
                                                            }

                                                            __builder3.OpenElement(171, "div");
                                                            __builder3.AddAttribute(172, "class", "content");
                                                            __builder3.OpenElement(173, "div");
                                                            __builder3.AddAttribute(174, "style", "display:flex;");
                                                            __builder3.OpenElement(175, "div");
                                                            __builder3.AddAttribute(176, "class", "departure");
                                                            __builder3.OpenElement(177, "b");
                                                            __builder3.AddAttribute(178, "class", "time");
                                                            __builder3.AddContent(179, route.DepartureTime.ToString("HH:mm"));
                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(180, "<br>\r\n                                                            ");
                                                            __builder3.OpenElement(181, "div");
                                                            __builder3.AddAttribute(182, "class", "airport");
                                                            // Display names drop every 国际 and 机场, so a name such
                                                            // as 浦东国际机场 shows as 浦东; the terminal follows it.
                                                            __builder3.AddContent(183, route.DepartureAirportName.Replace("国际", "").Replace("机场", ""));
                                                            __builder3.AddMarkupContent(184, "\r\n                                                                ");
                                                            __builder3.AddContent(185, route.DepartureTerminal);
                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(186, "\r\n                                                        ");
                                                            __builder3.OpenElement(187, "div");
                                                            __builder3.AddAttribute(188, "class", "duration line-arrow");
                                                            __builder3.OpenElement(189, "div");
                                                            __builder3.AddAttribute(190, "class", "durationContent");
                                                            // The middle block depends on the route's shape: one
                                                            // flight shows its duration, its single stop, or a
                                                            // multiple-stops label; two flights show the
                                                            // connection; three or more show a multi-leg
                                                            // summary.
                                                            if (route.Flights.Count == 1)
                                                            {
                                                                // No stopover when StopOver is null or empty: only
                                                                // the flight duration is shown.
                                                                if (route.Flights[0].StopOver == null || route.Flights[0].StopOver?.Count == 0)
                                                                {
                                                                    __builder3.OpenElement(191, "div");
                                                                    __builder3.AddAttribute(192, "class", "direct");
                                                                    __builder3.AddContent(193, route.DurationName);
                                                                    __builder3.CloseElement();
                                                                }
                                                                else if (route.Flights[0].StopOver?.Count == 1)
                                                                {
                                                                    // Exactly one stopover: total duration, the stop
                                                                    // city and how long the plane stays there.
                                                                    __builder3.OpenElement(194, "div");
                                                                    __builder3.AddMarkupContent(195, "总");
                                                                    __builder3.AddContent(196, route.DurationName);
                                                                    __builder3.CloseElement();
                                                                    __builder3.AddMarkupContent(197, "\r\n                                                                            ");
                                                                    __builder3.OpenElement(198, "i");
                                                                    __builder3.AddContent(199, route.Flights?[0].StopOver?[0].StopCityName);
                                                                    __builder3.AddMarkupContent(200, " 经停");
                                                                    __builder3.CloseElement();
                                                                    __builder3.AddMarkupContent(201, "\r\n                                                                            ");
                                                                    __builder3.OpenElement(202, "div");
                                                                    __builder3.AddMarkupContent(203, "停");
                                                                    __builder3.AddContent(204, route.Flights?[0].StopOver?[0].StopTimeName);
                                                                    __builder3.CloseElement();
                                                                }
                                                                else
                                                                {
                                                                    // Two or more stopovers on one flight show only a
                                                                    // multiple-stops label.
                                                                    __builder3.AddMarkupContent(205, "<i>多次经停</i>");
                                                                }
                                                            }
                                                            else if (route.Flights.Count == 2)
                                                            {
                                                                // Two flights: total duration, the connection city
                                                                // taken from the second flight's departure city, and
                                                                // the wait from the first flight's
                                                                // TransitDurationName.
                                                                __builder3.OpenElement(206, "div");
                                                                __builder3.AddMarkupContent(207, "总");
                                                                __builder3.AddContent(208, route.DurationName);
                                                                __builder3.CloseElement();
                                                                __builder3.AddMarkupContent(209, "\r\n                                                                    ");
                                                                __builder3.OpenElement(210, "i");
                                                                __builder3.AddContent(211, route.Flights[1].DepartureCityName);
                                                                __builder3.AddMarkupContent(212, " 转");
                                                                __builder3.CloseElement();
                                                                __builder3.AddMarkupContent(213, "\r\n                                                                    ");
                                                                __builder3.OpenElement(214, "div");
                                                                __builder3.AddMarkupContent(215, "停");
                                                                __builder3.AddContent(216, route.Flights[0].TransitDurationName);
                                                                __builder3.CloseElement();
                                                            }
                                                            else
                                                            {
                                                                __builder3.OpenElement(217, "div");
                                                                __builder3.AddContent(218, route.DurationName);
                                                                __builder3.CloseElement();
                                                                __builder3.AddMarkupContent(219, "\r\n                                                                    ");
                                                                __builder3.AddMarkupContent(220, "<i>多程转机</i>\r\n                                                                    ");
                                                                __builder3.OpenElement(221, "div");
                                                                __builder3.AddMarkupContent(222, "停");
                                                                // Wait shown as the sum of TransitDuration over
                                                                // every leg, in minutes; legs with 90, 45 and 0 give
                                                                // 135.
                                                                __builder3.AddContent(223, route.Flights.Sum(q => q.TransitDuration));
                                                                __builder3.AddMarkupContent(224, "分钟");
                                                                __builder3.CloseElement();
                                                            }

                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(225, "\r\n                                                        ");
                                                            __builder3.OpenElement(226, "div");
                                                            __builder3.AddAttribute(227, "class", "arrive");
                                                            // Arrival on a later day adds its MM.dd date and the
                                                            // weekday text from ToChineseString above the time;
                                                            // a same-day arrival shows only the time.
                                                            if (route.dayOffset > 0)
                                                            {
                                                                __builder3.OpenElement(228, "div");
                                                                __builder3.AddAttribute(229, "class", "dayOfWeek");
                                                                __builder3.AddContent(230, route.ArrivalTime.ToString("MM.dd"));
                                                                __builder3.AddContent(231, " ");
                                                                __builder3.AddContent(232, route.ArrivalTime.DayOfWeek.ToChineseString());
                                                                __builder3.CloseElement();
                                                            }

                                                            __builder3.OpenElement(233, "b");
                                                            __builder3.AddAttribute(234, "class", "time");
                                                            __builder3.AddContent(235, route.ArrivalTime.ToString("HH:mm"));
                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(236, "<br>\r\n                                                            ");
                                                            __builder3.OpenElement(237, "div");
                                                            __builder3.AddAttribute(238, "class", "airport");
                                                            __builder3.AddContent(239, route.ArrivalAirportName.Replace("国际", "").Replace("机场", ""));
                                                            __builder3.AddMarkupContent(240, "\r\n                                                                ");
                                                            __builder3.AddContent(241, route.ArrivalTerminal);
                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            // Departures less than six hours from the device's
                                                            // current time get the 临近起飞航班 (departing soon) chip.
                                                            // A departure already past gives negative hours and
                                                            // is tagged as well, and the check reruns on every
                                                            // render without a new query.
                                                            if ((route.DepartureTime - DateTime.Now).TotalHours < 6)
                                                            {
                                                                __builder3.OpenElement(242, "div");
                                                                __builder3.AddAttribute(243, "style", "text-align:center;");
                                                                __builder3.OpenComponent<MChip>(244);
                                                                __builder3.AddAttribute(245, "Outlined", true);
                                                                __builder3.AddAttribute(246, "XSmall", true);
                                                                __builder3.AddAttribute(247, "Color", "red");
                                                                __builder3.AddAttribute(248, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                                    __builder4.AddMarkupContent(249, "\r\n                                                                临近起飞航班\r\n                                                            ");
                                                                }
                                                                ));
                                                                __builder3.CloseComponent();
                                                                __builder3.CloseElement();
                                                            }

                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(250, "\r\n                                            \r\n                                               \r\n                                                ");
                                                            __builder3.OpenElement(251, "div");
                                                            __builder3.AddAttribute(252, "class", "right");
                                                            __builder3.OpenElement(253, "span");
                                                            __builder3.AddAttribute(254, "class", "price");
                                                            __builder3.AddMarkupContent(255, "<span class=\"qi\">￥</span>");
                                                            // Math.Round on a decimal with no mode rounds halves
                                                            // to even, so an Amount of 560.5 shows 560 and 561.5
                                                            // shows 562.
                                                            __builder3.AddContent(256, Math.Round(route.Amount, 0));
                                                            __builder3.AddMarkupContent(257, "<span class=\"qi\"> 起</span>");
                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                            __builder3.AddMarkupContent(258, "\r\n                                            ");
                                                            __builder3.OpenElement(259, "div");
                                                            __builder3.AddAttribute(260, "class", "footer");
                                                            // Footer: one line of airline, flight number,
                                                            // codeshare mark, aircraft and meal for a single
                                                            // flight, or a collapsible leg list for transfers. A
                                                            // null Flights cannot reach here, because the
                                                            // filters skipped it.
                                                            if (route.Flights?.Count == 1)
                                                            {
                                                                __builder3.OpenElement(261, "div");
                                                                __builder3.AddAttribute(262, "class", "description");
                                                                __builder3.AddContent(263, route.Flights[0].AirlineName);
                                                                __builder3.AddMarkupContent(264, "\r\n                                                        ");
                                                                __builder3.AddContent(265, route.Flights[0].FlightNumber);
                                                                // A non-null CodeShareFlight adds the 共享航班
                                                                // (codeshare) mark.
                                                                if (route.Flights[0].CodeShareFlight != null)
                                                                {
                                                                    __builder3.AddMarkupContent(266, "<span> | </span>");
                                                                    __builder3.AddMarkupContent(267, "<span class=\"share red--text text--lighten-3\">共享航班</span>");
                                                                }

                                                                __builder3.AddMarkupContent(268, "<span> | </span>\r\n                                                        ");
                                                                __builder3.AddContent(269, route.Flights[0].AircraftModelDesc);
                                                                __builder3.AddMarkupContent(270, "\r\n                                                        ");
                                                                __builder3.AddMarkupContent(271, "<span> | </span>\r\n                                                        ");
                                                                __builder3.AddContent(272, route.Flights[0].IsMeal ? "有餐" : "无餐");
                                                                __builder3.CloseElement();
                                                            }
                                                            else if (route.Flights?.Count > 1)
                                                            {
                                                                // Transfer card: a header row listing each leg's
                                                                // logo and number, with a toggle, and a details
                                                                // block below.
                                                                __builder3.OpenComponent<MCard>(273);
                                                                __builder3.AddAttribute(274, "Outlined", true);
                                                                __builder3.AddAttribute(275, "Color", "#fafafa");
                                                                __builder3.AddAttribute(276, "Class", "mt-2");
                                                                __builder3.AddAttribute(277, "Elevation", (BlazorComponent.StringNumber)0);
                                                                __builder3.AddAttribute(278, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                                    __builder4.OpenElement(279, "div");
                                                                    __builder4.AddAttribute(280, "class", "description mb-2");
                                                                    // Flips the zzShow flag stored on the result object
                                                                    // itself, so the open state survives re-renders and
                                                                    // re-sorts, which reuse the same objects.
                                                                    __builder4.AddAttribute(281, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { route.zzShow = !route.zzShow; }));
                                                                    // Stopping propagation keeps this click from
                                                                    // reaching the route card's handler, so opening the
                                                                    // details does not also open the cabin dialog.
                                                                    Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder4, 282, "onclick", true);
                                                                    Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder4, 283, "onclick", true);

                                                                    foreach (var f in route.Flights)
                                                                    {
                                                                        __builder4.OpenElement(284, "img");
                                                                        __builder4.AddAttribute(285, "src", f.AirlineSrc);
                                                                        __builder4.AddAttribute(286, "class", "airlineSmallPic");
                                                                        __builder4.CloseElement();
                                                                        __builder4.AddContent(287, f.FlightNumber);
                                                                    }

                                                                    __builder4.OpenComponent<MIcon>(288);
                                                                    __builder4.AddAttribute(289, "Color", "darken-2");
                                                                    __builder4.AddAttribute(290, "Small", true);
                                                                    __builder4.AddAttribute(291, "Class", "ml-2");
                                                                    __builder4.AddAttribute(292, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                                                        __builder5.AddContent(293, route.zzShow ? "mdi-arrow-up-drop-circle-outline" : "mdi-arrow-down-drop-circle-outline");
                                                                    }
                                                                    ));
                                                                    __builder4.CloseComponent();
                                                                    __builder4.AddMarkupContent(294, "\r\n                                                            ");
                                                                    __builder4.AddMarkupContent(295, "<span>中转详细信息</span>");
                                                                    __builder4.CloseElement();
                                                                    __builder4.AddMarkupContent(296, "\r\n\r\n                                                        ");
                                                                    __builder4.OpenElement(297, "div");
                                                                    __builder4.AddAttribute(298, "Class", "zhongZhuan");
                                                                    __builder4.AddAttribute(299, "style", "display:" + (route.zzShow ? "block" : "none"));

                                                                    // Legs are numbered from 1, and every leg after the
                                                                    // first is preceded by a divider.
                                                                    var i = 0;

                                                                    foreach (var l in route.Flights)
                                                                    {
                                                                        i++;
                                                                        if (i > 1)
                                                                        {
                                                                            __builder4.OpenComponent<MDivider>(300);
                                                                            __builder4.AddAttribute(301, "Class", "my-1 noBg");
                                                                            __builder4.CloseComponent();
                                                                        }
                                                                        __builder4.AddContent(302, i);
                                                                        __builder4.AddMarkupContent(303, "<span>程：</span>");
                                                                        __builder4.AddContent(304, l.AirlineName);
                                                                        __builder4.AddMarkupContent(305, " <span></span>");
                                                                        __builder4.AddContent(306, l.FlightNumber);
                                                                        if (l.CodeShareFlight != null)
                                                                        {
                                                                            __builder4.AddMarkupContent(307, "<span> | </span>");
                                                                            __builder4.AddMarkupContent(308, "<span class=\"share  red--text text--lighten-1 \">共享</span>");
                                                                        }

                                                                        __builder4.OpenElement(309, "span");
                                                                        __builder4.AddContent(310, " | ");
                                                                        // A later leg shows its MM.dd date only when it
                                                                        // departs on a different calendar day from the first
                                                                        // leg; a second leg leaving at 01:10 the next
                                                                        // morning shows its date, one later the same day
                                                                        // does not.
                                                                        __builder4.AddContent(311, i > 1 && l.DepartureTime.Date != route.Flights[0].DepartureTime.Date ? l.DepartureTime.ToString("MM.dd") : "");
                                                                        __builder4.AddContent(312, " ");
                                                                        __builder4.AddContent(313, l.DepartureTime.ToString("HH:mm"));
                                                                        __builder4.AddContent(314, " ");
                                                                        __builder4.AddContent(315, l.DepartureCityName);
                                                                        __builder4.AddMarkupContent(316, "起飞");
                                                                        __builder4.CloseElement();
                                                                        // Each stopover of this leg adds its city and stop
                                                                        // time; a null StopOver adds nothing.
                                                                        if (l.StopOver != null)
                                                                        {
                                                                            foreach (var st in l.StopOver)
                                                                            {
                                                                                __builder4.OpenElement(317, "span");
                                                                                __builder4.AddMarkupContent(318, " | 经停");
                                                                                __builder4.AddContent(319, st.StopCityName);
                                                                                __builder4.AddContent(320, " ");
                                                                                __builder4.AddContent(321, st.StopTimeName);
                                                                                __builder4.CloseElement();
                                                                            }
                                                                        }

                                                                        __builder4.OpenElement(322, "span");
                                                                        __builder4.AddContent(323, " | ");
                                                                        // The arrival date is shown whenever the leg's
                                                                        // dayOffset is not 0; otherwise only the time.
                                                                        __builder4.AddContent(324, l.dayOffset != 0 ? l.ArrivalTime.ToString("MM.dd") : "");
                                                                        __builder4.AddContent(325, " ");
                                                                        __builder4.AddContent(326, l.ArrivalTime.ToString("HH:mm"));
                                                                        __builder4.AddContent(327, " ");
                                                                        __builder4.AddContent(328, l.ArrivalCityName);
                                                                        __builder4.AddMarkupContent(329, "到达");
                                                                        __builder4.CloseElement();
                                                                        __builder4.AddMarkupContent(330, "\r\n                                                                ");
                                                                        __builder4.AddMarkupContent(331, "<span> | </span>");
                                                                        __builder4.AddContent(332, l.AircraftModelDesc);
                                                                        __builder4.AddContent(333, " ");
                                                                        __builder4.AddMarkupContent(334, "<span> | </span>");
                                                                        __builder4.AddContent(335, l.IsMeal ? "有餐" : "无餐");
                                                                        __builder4.AddMarkupContent(336, "<br>");
                                                                    }
                                                                    __builder4.CloseElement();
                                                                }
                                                                ));
                                                                __builder3.CloseComponent();
                                                            }

                                                            __builder3.CloseElement();
                                                            __builder3.CloseElement();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Shown when the route's Rets is null or empty, including
                                    // after a failed request.
                                    __builder3.OpenComponent<ComEmpty>(337);
                                    __builder3.AddAttribute(338, "Title", "未查询到航班");
                                    __builder3.AddAttribute(339, "Icon", "mdi-airplane-off");
                                    __builder3.CloseComponent();
                                }
                            }
                        }
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(340, "\r\n        ");
                    // Single cabin dialog shared by every route card; its reference is captured
                    // here for the card click handlers.
                    __builder2.OpenComponent<DialogCabinList>(341);
                    __builder2.AddComponentReferenceCapture(342, (__value) => {
                        refDialogCabinList = (DialogCabinList)__value;
                    }
                    );
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                // Bottom bar: sort by time, sort by price and open the filter panel, all disabled
                // while loading.
                __builder.OpenComponent<MBottomNavigation>(343);
                __builder.AddAttribute(344, "Color", "#003a8f");
                __builder.AddAttribute(345, "Grow", true);
                __builder.AddAttribute(346, "HideOnScroll", true);
                __builder.AddAttribute(347, "Height", (BlazorComponent.StringNumber)46);
                __builder.AddAttribute(348, "App", true);
                __builder.AddAttribute(349, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<MButton>(350);
                    __builder2.AddAttribute(351, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { mSortFlight("time"); }));
                    __builder2.AddAttribute(352, "Disabled", pageLoading);
                    __builder2.AddAttribute(353, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(354, "<span>时间排序</span>\r\n         ");
                        __builder3.OpenComponent<MIcon>(355);
                        // The active sort's icon is tinted to show which sort applies.
                        __builder3.AddAttribute(356, "Color", sortType == "time" ? "#003a8f" : "");
                        __builder3.AddAttribute(357, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(358, "mdi-sort-clock-ascending-outline");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(359, "\r\n\r\n     ");
                    __builder2.OpenComponent<MButton>(360);
                    __builder2.AddAttribute(361, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { mSortFlight("amount"); }));
                    __builder2.AddAttribute(362, "Disabled", pageLoading);
                    __builder2.AddAttribute(363, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(364, "<span>价格排序</span>\r\n         ");
                        __builder3.OpenComponent<MIcon>(365);
                        __builder3.AddAttribute(366, "Color", sortType == "amount" ? "#003a8f" : "");
                        __builder3.AddAttribute(367, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(368, "mdi-currency-usd");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(369, "\r\n\r\n     ");
                    __builder2.OpenComponent<MButton>(370);
                    __builder2.AddAttribute(371, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { refComFlightFilter.mOpen(); }));
                    __builder2.AddAttribute(372, "Disabled", pageLoading);
                    __builder2.AddAttribute(373, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(374, "<span>条件筛选</span>\r\n\r\n         ");
                        __builder3.OpenComponent<MIcon>(375);
                        __builder3.AddAttribute(376, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(377, "mdi-filter-outline");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                // Options come from the dictionaries mQueryFlight fills. The five selection lists
                // are bound both ways, so when the filter component replaces a list, the next
                // render of the route loop applies it.
                __builder.OpenComponent<ComFlightFilter>(378);
                __builder.AddAttribute(379, "airlineOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Dictionary<System.String, System.String>>(this.airlineOptions));
                __builder.AddAttribute(380, "departureAirportOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Dictionary<System.String, System.String>>(this.departureAirportOptions));
                __builder.AddAttribute(381, "arrivalAirportOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Dictionary<System.String, System.String>>(this.arrivalAirportOptions));
                __builder.AddAttribute(382, "zzjt", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<System.String>>(this.zzjt));
                __builder.AddAttribute(383, "zzjtChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<List<System.String>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<List<System.String>>(this, __value => zzjt = __value, zzjt)));
                __builder.AddAttribute(384, "times", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<System.String>>(this.times));
                __builder.AddAttribute(385, "timesChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<List<System.String>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<List<System.String>>(this, __value => times = __value, times)));
                __builder.AddAttribute(386, "airlines", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<System.String>>(this.airlines));
                __builder.AddAttribute(387, "airlinesChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<List<System.String>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<List<System.String>>(this, __value => airlines = __value, airlines)));
                __builder.AddAttribute(388, "departureAirports", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<System.String>>(this.departureAirports));
                __builder.AddAttribute(389, "departureAirportsChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<List<System.String>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<List<System.String>>(this, __value => departureAirports = __value, departureAirports)));
                __builder.AddAttribute(390, "arrivalAirports", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<System.String>>(this.arrivalAirports));
                __builder.AddAttribute(391, "arrivalAirportsChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<List<System.String>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<List<System.String>>(this, __value => arrivalAirports = __value, arrivalAirports)));
                __builder.AddComponentReferenceCapture(392, (__value) => {
                    refComFlightFilter = (SyveNo.Components.Pages.Flight.Com.ComFlightFilter)__value;
                }
                );
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Sets count from the shared TripType before the base call assigns the parameters, so it
        /// is ready for the first OnAfterRenderAsync. It runs on every parameter update, but later
        /// queries keep using routeCount, not count.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            if (flightState.SearchRq?.TripType == "单程") count = 1;
            else count = 2;

            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Open state of the date dialog, bound two-way to it.
        /// </summary>
        private bool departureDateModal
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the status bar for this page and subscribes to the shared container, so any change
        /// it announces re-renders this page. Dispose removes the handler.
        /// </summary>
        protected override void OnInitialized()
        {
            StatusBarHelper.SetPrimaryBar();
            flightState.OnChange += StateHasChanged;
        }

        /// <summary>
        /// Undoes a picked but unconfirmed date by restoring prevDate, because the picker had
        /// already written its choice into the state; no query runs.
        /// </summary>
        public void ModalCancel()
        {
            flightState.SearchRss[routeIndex].DepartureDate = this.prevDate;
            this.departureDateModal = false;
        }

        /// <summary>
        /// Records the picked date as prevDate, closes the dialog, then forces a fresh query for
        /// that date. The query sets prevDate again from the route it finds.
        /// </summary>
        public async Task ModalOK()
        {
            this.prevDate = flightState.SearchRss[routeIndex].DepartureDate;
            this.departureDateModal = false;
            await mQueryFlight(routeIndex, routeCount, true);
        }

        /// <summary>
        /// Shared query step for the first render, the date buttons and the date dialog. It stores
        /// the route position in fields that the render and the helper queries read, runs the
        /// booking or exchange query, then gathers filter options. force passes through: the
        /// booking query uses its cache only when force is not true, the exchange query always
        /// fetches.
        /// </summary>
        public async Task mQueryFlight(int routeIndex, int routeCount, bool? force = false)
        {
            this.routeIndex = routeIndex;
            this.routeCount = routeCount;
            pageLoading = true;
            // Render now so the skeleton and disabled controls appear before the awaited query.
            StateHasChanged();
            try
            {
                if (IsBookOperate)
                {
                    await BookQueryFlight(force);
                }
                else
                {
                    await ExchangeQueryFlight(force);
                }
                // The route can be missing when the query redirected to /flight-search; options
                // are then left as they are.
                if (flightState.SearchRss != null && flightState.SearchRss.Count > routeIndex)
                {
                    // The date of the results shown is what a cancelled date dialog returns to.
                    this.prevDate = flightState.SearchRss[routeIndex].DepartureDate;
                    // Adds each new airline (name to Airline value) and airport name to the option
                    // dictionaries. They are never cleared here, so options from earlier days stay
                    // offered. The ContainsKey checks keep Add from throwing on a repeated name.
                    flightState.SearchRss[routeIndex].Rets?.ForEach(ret =>
                    {
                        if (ret.Flights != null && ret.Flights.Count > 0)
                        {
                            var firstFlight = ret.Flights[0];
                            if (!string.IsNullOrWhiteSpace(firstFlight.AirlineName) &&
                                !airlineOptions.ContainsKey(firstFlight.AirlineName))
                            {
                                airlineOptions.Add(firstFlight.AirlineName, firstFlight.Airline);
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(ret.DepartureAirportName) &&
                            !departureAirportOptions.ContainsKey(ret.DepartureAirportName))
                        {
                            departureAirportOptions.Add(ret.DepartureAirportName, ret.DepartureAirportName);
                        }

                        if (!string.IsNullOrWhiteSpace(ret.ArrivalAirportName) &&
                            !arrivalAirportOptions.ContainsKey(ret.ArrivalAirportName))
                        {
                            arrivalAirportOptions.Add(ret.ArrivalAirportName, ret.ArrivalAirportName);
                        }
                    });
                    // Pre-selects the searched departure and arrival airports, so at first only
                    // results using those airports are listed. Each call appends again to the
                    // lists; Contains in the filters is unaffected by repeats.
                    if (!string.IsNullOrWhiteSpace(flightState.SearchRss?[routeIndex]?.Departure?.AirportName))
                        departureAirports.Add(flightState.SearchRss?[routeIndex]?.Departure?.AirportName ??"");
                    if (!string.IsNullOrWhiteSpace(flightState.SearchRss?[routeIndex]?.Arrive?.AirportName))
                        arrivalAirports.Add(flightState.SearchRss?[routeIndex]?.Arrive?.AirportName ?? "");
                }
            }
            finally
            {
                // The loading flag is cleared whether or not the steps above throw.
                pageLoading = false;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Fetches booking results for the current route, reusing its cached Rets when allowed.
        /// Without a route in range it redirects to /flight-search and changes no state.
        /// </summary>
        public async Task BookQueryFlight(bool? force = false)
        {
            try
            {
                if (flightState.SearchRss == null || routeIndex >= flightState.SearchRss.Count)
                {
                    _navManager.NavigateTo("/flight-search");
                    return;
                }
                // Request with one destination: the route's departure and arrival city codes and
                // its departure date.
                DtoFlightRoute request = new DtoFlightRoute();
                request.Destinations.Add(new DtoFlightRoute.DtoDestination
                {
                    ArrivalCode = flightState.SearchRss[routeIndex].Arrive.CityCode,
                    DepartureCode = flightState.SearchRss[routeIndex].Departure.CityCode
                        ,
                    DepartureDate = flightState.SearchRss[routeIndex].DepartureDate
                });
                if (routeIndex < flightState.SearchRss.Count)
                {
                    // Cache rule: with Rets present and force not true, the cached list is kept
                    // unless its TimeStamp is over five minutes old, in which case the user is
                    // told and it is fetched again. A null Rets or force true always fetches;
                    // force null counts as not forced.
                    if (flightState.SearchRss[routeIndex].Rets != null && force != true)
                    {
                        // A TimeStamp six minutes old gives TotalMinutes 6 > 5 and refetches; four
                        // minutes keeps the cache and sends no request.
                        if ((DateTime.Now - flightState.SearchRss[routeIndex].TimeStamp).TotalMinutes > 5)
                        {
                            // Clearing first means a failed response leaves an empty list rather
                            // than the older results.
                            flightState.SearchRss[routeIndex].Rets?.Clear();
                            await _popSvc.ShowToast("距上次查询已过5分钟，系统为您重新查询航班", AlertTypes.Info);
                            var res = await _flightApi.GetFlightList(request);
                            if (res.Success)
                            {
                                flightState.SearchRss[routeIndex].Rets = res.Dto;
                            }
                            // Only the highlighted sort is reset; the fetched list keeps the order
                            // the response gave it.
                            sortType = "time";
                            flightState.SearchRss[routeIndex].TimeStamp = DateTime.Now;
                        }

                    }
                    else
                    {
                        // Forced or first fetch: clear any old list, reset the sort highlight and
                        // request again.
                        flightState.SearchRss[routeIndex].Rets?.Clear();
                        sortType = "time";
                        var res = await _flightApi.GetFlightList(request);
                        if (res.Success)
                        {
                            flightState.SearchRss[routeIndex].Rets = res.Dto;
                        }
                        // The timestamp is set whether or not the response succeeded, which
                        // restarts the five-minute window either way.
                        flightState.SearchRss[routeIndex].TimeStamp = DateTime.Now;
                    }
                    // An empty or null Rets gives 0, so no earlier day's low price stays.
                    dayLowAmount = flightState.SearchRss[routeIndex].Rets?.Select(q => q.Amount).DefaultIfEmpty().Min() ?? 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure is written to the console and shown as a toast. The page then shows
                // whatever Rets holds.
                Console.WriteLine(ex.Message);
                await _popSvc.ShowToast(ex.Message, AlertTypes.Warning);
            }
        }

        /// <summary>
        /// Searches replacement flights for the order in ExchangeRq and stores them as the current
        /// route's results. It ignores force and keeps no cache: every call clears Rets and
        /// requests again.
        /// </summary>
        public async Task ExchangeQueryFlight(bool? force = false)
        {
            try
            {
                if (flightState.SearchRss == null || routeIndex >= flightState.SearchRss.Count)
                {
                    _navManager.NavigateTo("/flight-search");
                    return;
                }
                // The request takes the route's date plus the client and order ids from
                // ExchangeRq; a null ExchangeRq throws here and ends in the catch below.
                DtoOrderFlightExchangeSearchReq request = new();
                request.DepartureDate = flightState.SearchRss[routeIndex].DepartureDate;
                request.ClientId = flightState.ExchangeRq.ClientId;
                request.OrderId = flightState.ExchangeRq.OrderId;
                // Every checked ticket is sent by number and id.
                flightState.ExchangeRq.CheckedTickets.ForEach(ticket =>
                {
                    request.Tickets.Add(new DtoOrderFlightExchangeSearchReqTicket
                    {
                        TicketNumber = ticket.TicketNo,
                        Id = ticket.TicketId
                    });
                });
                // Every segment of the checked route is sent with its NeedChange flag.
                flightState.ExchangeRq.CheckedRoute.Segments.ForEach(segment =>
                {
                    request.Trips.Add(new DtoOrderFlightExchangeSearchReqTicketTrip
                    {
                        Id = segment.Id,
                        NeedChange = segment.NeedChange
                    });
                });
                flightState.SearchRss[routeIndex].Rets?.Clear();
                sortType = "time";
                var res = await _orderApi.FlightExchangeSearch(request);
                if (res.Success)
                {
                    // A successful response with no Dto stores an empty list, so Rets is not null
                    // after success.
                    flightState.SearchRss[routeIndex].Rets = res.Dto?.FlightExchangeRoutes ?? [];
                }
                flightState.SearchRss[routeIndex].TimeStamp = DateTime.Now;
                // Same low-price rule as the booking query: the minimum Amount, or 0 for an empty
                // or null list.
                dayLowAmount = flightState.SearchRss[routeIndex].Rets?.Select(q => q.Amount).DefaultIfEmpty().Min() ?? 0;

            }
            catch (Exception ex)
            {
                // Failures are logged to the console and shown as a toast; Rets keeps whatever
                // state it had reached.
                Console.WriteLine(ex.Message);
                await _popSvc.ShowToast(ex.Message, AlertTypes.Warning);
            }
        }

        /// <summary>
        /// Moves the route date back one day and forces a query. The range check is an equality:
        /// with the route already on minDate it shows a toast and stops. Without SearchRq no range
        /// check runs.
        /// </summary>
        private async Task mPreDayQuery()
        {
            if (flightState.SearchRq != null && flightState.SearchRss[routeIndex].DepartureDate == flightState.SearchRq.minDate)
            {
                await _popSvc.ShowToast("超过日期范围", AlertTypes.Info);
                return;
            }
            // The query that follows updates prevDate, so a later Cancel in the date dialog
            // returns to this new day.
            flightState.SearchRss[routeIndex].DepartureDate = flightState.SearchRss[routeIndex].DepartureDate.AddDays(-1);

            await mQueryFlight(routeIndex, routeCount, true);
        }

        /// <summary>
        /// Mirror of mPreDayQuery: stops with a toast on maxDate, otherwise moves one day forward
        /// and forces a query.
        /// </summary>
        private async Task mNextDayQuery()
        {
            if (flightState.SearchRq != null && flightState.SearchRss[routeIndex].DepartureDate == flightState.SearchRq.maxDate)
            {
                await _popSvc.ShowToast("超过日期范围", AlertTypes.Info);
                return;
            }
            flightState.SearchRss[routeIndex].DepartureDate = flightState.SearchRss[routeIndex].DepartureDate.AddDays(1);

            await mQueryFlight(routeIndex, routeCount, true);
        }

        /// <summary>
        /// Which sort the bottom bar highlights, "time" or "amount". It starts as time and the
        /// query methods reset it to time.
        /// </summary>
        string sortType = "time";
        /// <summary>
        /// Routes with IsDirectly true sort before those with false, then by price or departure
        /// time. Any type other than "amount" sorts by time.
        /// </summary>
        public void mSortFlight(string type = "")
        {
            // OrderByDescending on a bool puts true first, and LINQ ordering is stable, so ties
            // keep their previous order. Example: direct 900, transfer 500, direct 700 sorted by
            // amount gives 700, 900, 500. A new list replaces Rets; a null Rets stays null, and
            // the click's re-render shows the new order.
            if (type == "amount")
            {
                sortType = "amount";

                flightState.SearchRss[routeIndex].Rets = flightState.SearchRss[routeIndex].Rets?.OrderByDescending(q => q.IsDirectly).ThenBy(q => q.Amount).ToList();
            }
            else
            {
                sortType = "time";
                flightState.SearchRss[routeIndex].Rets = flightState.SearchRss[routeIndex].Rets?.OrderByDescending(q => q.IsDirectly).ThenBy(q => q.DepartureTime).ToList();
            }
        }

        public void mShowZZ(bool value)
        {
            value = !value;
            StateHasChanged();
        }

        /// <summary>
        /// Returns void so it fits the Action the back button's handler is created from;
        /// history.back runs in the browser through JS interop.
        /// </summary>
        private async void mBack()
        {
            await _js.InvokeVoidAsync("history.back");
        }

        /// <summary>
        /// The first query waits for the first render, so the skeleton, or a blank page when the
        /// route is missing, shows first. It passes the URL's index and the count set by
        /// SetParametersAsync; later renders do nothing here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await mQueryFlight(this.index, this.count, false);

            }

        }

        /// <summary>
        /// Removes the handler added in OnInitialized.
        /// </summary>
        public void Dispose()
        => flightState.OnChange -= StateHasChanged;
        /// <summary>
        /// Filter selections bound two-way to ComFlightFilter; an empty list turns that filter off.
        /// zzjt holds the "filterZZ" and "filterJT" switches, and times holds "HHmm-HHmm" ranges.
        /// </summary>
        List<string> zzjt { get; set; } = new();
        List<string> times { get; set; } = new();
        /// <summary>
        /// Selected Airline values compared with each route's first flight.
        /// </summary>
        List<string> airlines { get; set; } = new();
        /// <summary>
        /// Options offered in the filter panel: airline name to Airline value, and each airport
        /// name to itself. mQueryFlight only adds to them.
        /// </summary>
        Dictionary<string, string> airlineOptions = new();
        List<string> departureAirports { get; set; } = new();
        Dictionary<string, string> departureAirportOptions = new();
        List<string> arrivalAirports { get; set; } = new();
        Dictionary<string, string> arrivalAirportOptions = new();
    }
}
