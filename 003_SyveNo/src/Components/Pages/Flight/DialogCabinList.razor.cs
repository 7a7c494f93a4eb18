/*
 * Shows a full-screen dialog that lists the cabin fares of one flight route and lets the user pick
 * one, either for a new booking or for a ticket exchange. A caller opens it with Show, which loads
 * the route, finds its lowest fare, applies standard checks to each fare and chooses the starting
 * tab. The render tree is built by hand: a toolbar, one block per flight leg, economy and
 * business/first tabs, and one ComCabin per fare. Two helper dialogs are also rendered and held by
 * reference. A ComCabin's book button calls SelectRouteAndFee, which runs seat, departure-time,
 * round-trip and over-standard checks, writes the choice into the shared FlightStateContainer, and
 * then navigates on. A location-changing handler, registered after the first render, closes the
 * dialog instead of leaving the page.
 */
using Common;
using SyveNo.Components.Pages.Flight.Com;
using SyveNo.Components.Pages.Flight.Helper;
using SyveNo.Components.Shared;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.State;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shares.Dtos.DM;
using Shares.Enums;
using Masa.Blazor;
using Masa.Blazor.Popup;
using BlazorComponent;
using MiroNex.Provider;

namespace SyveNo.Components.Pages.Flight;

/// <summary>
/// Show and SelectRouteAndFee are the public entry points. IsBookOperate, routeIndex, routeCount,
/// key, patch and dayLowAmount are set only by Show and are later read by SelectRouteAndFee, so
/// Show must run before a fare is booked.
/// </summary>
[Authorize]
public class DialogCabinList : ComponentBase, IDisposable
{
    [Inject] IJSRuntime _js { get; set; } = default!;
    [Inject] IPopupService _popSvc { get; set; } = default!;
    [Inject] NavigationManager _navManager { get; set; } = default!;
    /// <summary>
    /// Called only in booking mode, to fetch the route detail for the key passed to Show.
    /// </summary>
    [Inject] FlightApi _flightApi { get; set; } = default!;
    /// <summary>
    /// Shared flight state. Passenger and ticket counts come from SearchRq and ExchangeRq, and the
    /// chosen route and fare are written into SearchRss at routeIndex.
    /// </summary>
    [Inject] FlightStateContainer flightState { get; set; } = default!;

    /// <summary>
    /// 操作来源，true: 预订, false: 修改【改期】
    /// </summary>
    public bool IsBookOperate { get; set; } = true;


    /// <summary>
    /// Starts as an empty model rather than null, so the main sections render before Show runs.
    /// Show can set it to null, and then RenderMain draws only the two helper dialogs.
    /// </summary>
    ModelOneFlightRoute route { get; set; } = new();
    /// <summary>
    /// When Show gets a null key, it only copies its arguments and re-renders, without opening or
    /// loading anything.
    /// </summary>
    string? key { get; set; }
    /// <summary>
    /// Used as the first path segment of every navigation target in SelectRouteAndFee.
    /// </summary>
    Guid patch { get; set; }

    /// <summary>
    /// Bound to the MDialog Value. It is cleared by mBack, by the location-changing handler, by
    /// Dispose and before each navigation.
    /// </summary>
    bool dialog;
    /// <summary>
    /// True while Show is loading. The flight, tab and cabin render methods then show skeletons or
    /// nothing instead of route data.
    /// </summary>
    bool loading;

    /// <summary>
    /// 选择的航班索引
    /// </summary>
    private int routeIndex { get; set; }

    /// <summary>
    /// 选择的航班数量
    /// </summary>
    private int routeCount { get; set; }

    /// <summary>
    /// 当日最低价
    /// </summary>
    private decimal dayLowAmount { get; set; }

    /// <summary>
    /// Set in Show before the per-fare standard checks, because FlightStandardHelper.mCabinStandard
    /// receives it. It is saved again with the selection.
    /// </summary>
    decimal flightLowAmount = 0;

    /// <summary>
    /// Filled by AddComponentReferenceCapture when RenderMain first runs. Until then it is null,
    /// and the null-conditional calls that use it do nothing.
    /// </summary>
    ComFareRulesBottomSheet? refComFareRulesBottomSheet;
    ComDialogOverStandardItems? refComDialogOverStandardItems;


    /// <summary>
    /// The nesting is MRow, then MDialog, then MCard, then the toolbar and main areas. The sequence
    /// numbers are fixed literals that Blazor's diffing matches by source position, so keep each
    /// one constant and rising in source order when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MRow>(0);
        builder.AddAttribute(1, "Justify", (StringEnum<JustifyTypes>)JustifyTypes.Center);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(rowBuilder =>
        {
            rowBuilder.OpenComponent<MDialog>(3);
            rowBuilder.AddAttribute(4, "Fullscreen", true);
            rowBuilder.AddAttribute(5, "Transition", "dialog-bottom-transition");
            rowBuilder.AddAttribute(6, "Value", dialog);
            // Writes the value back so that a close raised by MDialog itself also clears the
            // field, and the next render does not reopen the dialog.
            rowBuilder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => dialog = value)));
            rowBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<MCard>(9);
                dialogBuilder.AddAttribute(10, "Style", "border-radius:0!important;");
                dialogBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    RenderToolbar(cardBuilder);
                    RenderMain(cardBuilder);
                }));
                dialogBuilder.CloseComponent();
            }));
            rowBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The left button's click goes to mBack through an EventCallback, which re-renders this
    /// component after the handler runs.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MToolbar>(12);
        builder.AddAttribute(13, "Dark", true);
        builder.AddAttribute(14, "Color", "#003a8f");
        builder.AddAttribute(15, "Dense", true);
        builder.AddAttribute(16, "Elevation", (StringNumber)0);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<MButton>(18);
            toolbarBuilder.AddAttribute(19, "Icon", true);
            toolbarBuilder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mBack));
            toolbarBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MIcon>(22);
                buttonBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(24, "mdi-close")));
                buttonBuilder.CloseComponent();
            }));
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<MSpacer>(26);
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<MToolbarTitle>(28);
            toolbarBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                // In booking mode a prefix appears only when routeCount is exactly 2: 去程 for index
                // 0 and 回程 for index 1. With routeCount 3 the title is just " 舱位选择". Exchange mode
                // always shows 改期.
                if (IsBookOperate)
                {
                    if (routeCount == 2 && routeIndex == 0)
                        titleBuilder.AddMarkupContent(30, "<i>去程</i>");
                    else if (routeCount == 2 && routeIndex == 1)
                        titleBuilder.AddMarkupContent(31, "<i>回程</i>");
                }
                else
                {
                    titleBuilder.AddMarkupContent(32, "<i>改期</i>");
                }
                titleBuilder.AddMarkupContent(33, " 舱位选择");
            }));
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<MSpacer>(35);
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<MButton>(37);
            toolbarBuilder.AddAttribute(38, "Icon", true);
            toolbarBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MIcon>(40);
                buttonBuilder.CloseComponent();
            }));
            toolbarBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderMain(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MMain>(42);
        // The main area takes the viewport height minus 48px and scrolls on its own inside the
        // full-screen dialog.
        builder.AddAttribute(43, "style", "height: calc(100vh - 48px); overflow-y: scroll;  ");
        builder.AddAttribute(44, "Class", "main-dmblue-bg");
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(mainBuilder =>
        {
            // A null route, which Show sets when the booking fetch fails, skips the flight, tab,
            // cabin and footer sections.
            if (route != null)
            {
                mainBuilder.OpenComponent<MContainer>(46);
                mainBuilder.AddAttribute(47, "Class", "mt-0 pt-0");
                mainBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(containerBuilder =>
                {
                    containerBuilder.OpenComponent<MCard>(49);
                    containerBuilder.AddAttribute(50, "Elevation", (StringNumber)0);
                    containerBuilder.AddAttribute(51, "Class", "flightCard");
                    containerBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.OpenElement(53, "div");
                        cardBuilder.AddAttribute(54, "class", "box");
                        cardBuilder.OpenComponent<MContainer>(55);
                        cardBuilder.AddAttribute(56, "ChildContent", (RenderFragment)RenderFlights);
                        cardBuilder.CloseComponent();
                        cardBuilder.CloseElement();
                    }));
                    containerBuilder.CloseComponent();
                }));
                mainBuilder.CloseComponent();

                mainBuilder.OpenComponent<MContainer>(200);
                mainBuilder.AddAttribute(201, "ChildContent", (RenderFragment)RenderCabinTabs);
                mainBuilder.CloseComponent();

                mainBuilder.OpenComponent<MContainer>(219);
                mainBuilder.AddAttribute(220, "Class", "cabinBox");
                mainBuilder.AddAttribute(221, "ChildContent", (RenderFragment)RenderCabins);
                mainBuilder.CloseComponent();

                mainBuilder.OpenComponent<Footer>(249);
                mainBuilder.CloseComponent();
            }

            // These two dialogs render whether or not a route exists, so their references stay set
            // for RenderCabin, SelectRouteAndFee and OnLocationChanging.
            mainBuilder.OpenComponent<ComFareRulesBottomSheet>(250);
            mainBuilder.AddComponentReferenceCapture(251, value => refComFareRulesBottomSheet = (ComFareRulesBottomSheet)value);
            mainBuilder.CloseComponent();

            mainBuilder.OpenComponent<ComDialogOverStandardItems>(253);
            mainBuilder.AddComponentReferenceCapture(254, value => refComDialogOverStandardItems = (ComDialogOverStandardItems)value);
            mainBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws one block per leg of route.Flights: a header with date and cities, departure and
    /// arrival times and airports, duration or stopovers, carrier details, and a transfer strip
    /// between legs. While loading, it draws a single skeleton instead.
    /// </summary>
    private void RenderFlights(RenderTreeBuilder builder)
    {
        if (!loading)
        {
            if (route.Flights == null)
                return;

            int index = 0;
            foreach (var flight in route.Flights)
            {
                index++;
                // The chip content lambda runs later, when MChip renders, after the loop has
                // finished. Copying index into legNumber on each pass makes every chip show its
                // own leg number, not the final count.
                int legNumber = index;

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "oneFlight");

                builder.OpenElement(59, "div");
                // The transfer chips appear only when the route has more than one leg.
                if (route.Flights?.Count > 1)
                {
                    builder.OpenComponent<MChip>(60);
                    builder.AddAttribute(61, "Dark", true);
                    builder.AddAttribute(62, "Color", "orange");
                    builder.AddAttribute(63, "Small", true);
                    builder.AddAttribute(64, "Style", "padding:0 3px;border-radius:3px 0 0 3px; margin-right:0;");
                    builder.AddAttribute(65, "ChildContent", (RenderFragment)(chipBuilder => chipBuilder.AddMarkupContent(66, "中转")));
                    builder.CloseComponent();

                    builder.OpenComponent<MChip>(68);
                    builder.AddAttribute(69, "Outlined", true);
                    builder.AddAttribute(70, "Small", true);
                    builder.AddAttribute(71, "Style", "padding:0 3px;border-radius:0 3px 3px 0; margin-left:0; margin-right:10px; background:#fff;");
                    builder.AddAttribute(72, "ChildContent", (RenderFragment)(chipBuilder =>
                    {
                        chipBuilder.AddMarkupContent(73, "第");
                        chipBuilder.AddContent(74, legNumber);
                        chipBuilder.AddMarkupContent(75, "程");
                    }));
                    builder.CloseComponent();
                }
                builder.OpenElement(76, "span");
                builder.AddAttribute(77, "class", "whiteTransparentBg");
                builder.OpenElement(78, "b");
                // Formats the date as month and day. For example, 5 March becomes 03月05日, followed
                // by the weekday name from DateHelper.
                builder.AddContent(79, flight.DepartureTime.ToString("MM月dd日"));
                builder.CloseElement();
                builder.AddContent(80, " ");
                builder.AddContent(81, DateHelper.ToChineseString(flight.DepartureTime.DayOfWeek));
                builder.AddContent(82, " ");
                builder.OpenElement(83, "b");
                builder.AddContent(84, flight.DepartureCityName);
                builder.CloseElement();
                builder.AddContent(85, " - ");
                builder.OpenElement(86, "b");
                builder.AddContent(87, flight.ArrivalCityName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "content");
                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "style", "display:flex; margin-bottom:10px;");

                // 出发
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "departure");
                builder.OpenElement(95, "b");
                builder.AddAttribute(96, "class", "time whiteTransparentBg");
                builder.OpenElement(97, "span");
                builder.AddAttribute(98, "class", "whiteTransparentBg");
                builder.AddContent(99, flight.DepartureTime.ToString("HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(100, "<br>");
                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "class", "airport whiteTransparentBg");
                builder.OpenElement(103, "span");
                builder.AddAttribute(104, "class", "whiteTransparentBg");
                // Removes the substring 国际 from the airport name before the terminal is appended.
                builder.AddContent(105, flight.DepartureAirportName.Replace("国际", ""));
                builder.AddMarkupContent(106, " ");
                builder.AddContent(107, flight.DepartureTerminal);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // 飞行时长和经停
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "duration line-arrow");
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "durationContent");
                // Three cases. No stopover list, or an empty one, shows the duration and the Tpm
                // distance in km. Exactly one stop shows the total duration, the stop city and the
                // stop time. Two or more stops show only 多次经停.
                if (flight.StopOver == null || flight.StopOver?.Count == 0)
                {
                    builder.OpenElement(113, "div");
                    builder.AddAttribute(114, "class", "direct");
                    builder.OpenElement(115, "span");
                    builder.AddAttribute(116, "class", "whiteTransparentBg");
                    builder.AddContent(117, flight.DurationName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(119, "div");
                    builder.AddAttribute(120, "style", "margin-top:10px;");
                    builder.OpenElement(121, "span");
                    builder.AddAttribute(122, "class", "whiteTransparentBg");
                    builder.AddContent(123, flight.Tpm);
                    builder.AddMarkupContent(124, " 公里");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (flight.StopOver?.Count == 1)
                {
                    builder.OpenElement(125, "div");
                    builder.AddAttribute(126, "class", "whiteTransparentBg");
                    builder.AddMarkupContent(127, "总");
                    builder.AddContent(128, flight.DurationName);
                    builder.CloseElement();
                    builder.OpenElement(130, "i");
                    builder.AddAttribute(131, "class", "whiteTransparentBg");
                    builder.AddContent(132, flight.StopOver?[0].StopCityName);
                    builder.AddMarkupContent(133, " 经停");
                    builder.CloseElement();
                    builder.OpenElement(135, "div");
                    builder.AddAttribute(136, "class", "whiteTransparentBg");
                    builder.AddMarkupContent(137, "停");
                    builder.AddContent(138, flight.StopOver?[0].StopTimeName);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(139, "<i class=\"whiteTransparentBg\">多次经停</i>");
                }
                builder.CloseElement();
                builder.CloseElement();

                // 到达
                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "class", "arrive");
                // The arrival date and weekday are shown above the time only when dayOffset is
                // positive, for a leg that lands on a later day.
                if (flight.dayOffset > 0)
                {
                    builder.OpenElement(143, "div");
                    builder.AddAttribute(144, "class", "dayOfWeek");
                    builder.OpenElement(145, "span");
                    builder.AddAttribute(146, "class", "whiteTransparentBg");
                    builder.AddContent(147, flight.ArrivalTime.ToString("MM.dd"));
                    builder.AddContent(148, " ");
                    builder.AddContent(149, DateHelper.ToChineseString(flight.ArrivalTime.DayOfWeek));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(150, "b");
                builder.AddAttribute(151, "class", "time");
                builder.OpenElement(152, "span");
                builder.AddAttribute(153, "class", "whiteTransparentBg");
                builder.AddContent(154, flight.ArrivalTime.ToString("HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(155, "<br>");
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class", "airport");
                builder.OpenElement(158, "span");
                builder.AddAttribute(159, "class", "whiteTransparentBg");
                builder.AddContent(160, flight.ArrivalAirportName.Replace("国际", ""));
                builder.AddMarkupContent(161, " ");
                builder.AddContent(162, flight.ArrivalTerminal);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // 航司、机型、餐食
                builder.OpenElement(164, "span");
                builder.AddAttribute(165, "class", "whiteTransparentBg grey--text text--darken-1");
                builder.OpenElement(166, "img");
                builder.AddAttribute(167, "src", flight.AirlineSrc);
                builder.AddAttribute(168, "class", "airlineSmallPic");
                builder.CloseElement();
                builder.AddContent(169, " ");
                builder.AddContent(170, flight.AirlineName);
                builder.AddMarkupContent(171, " <span></span> ");
                builder.AddContent(172, flight.FlightNumber);
                // For a codeshare, the operating airline and flight number are added after the
                // marketed flight number.
                if (flight.CodeShareFlight != null)
                {
                    builder.AddMarkupContent(173, "<span> | </span>");
                    builder.AddMarkupContent(174, "<span class=\"share red--text text--lighten-3\">共享航班</span> ");
                    builder.AddMarkupContent(175, "<span>实际乘坐</span>");
                    builder.AddContent(176, flight.CodeShareFlight.AirlineName);
                    builder.AddContent(177, flight.CodeShareFlight.FlightNumber);
                }
                builder.AddMarkupContent(178, "<span> | </span>");
                builder.AddContent(179, flight.AircraftModelDesc);
                builder.AddContent(180, " ");
                builder.AddMarkupContent(181, "<span> | </span>");
                builder.AddContent(182, flight.IsMeal ? "有餐" : "无餐");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                // 中转信息
                if (index != route.Flights?.Count)
                {
                    builder.OpenElement(183, "div");
                    builder.AddAttribute(184, "class", "whiteTransparentBg");
                    builder.AddAttribute(185, "style", "background:rgba(200, 200, 200, .2); padding:5px; border-radius:5px; margin:20px 0; color:#555; font-size:10px; display:flex;");
                    builder.OpenElement(186, "div");
                    builder.AddAttribute(187, "style", "width:100%;");
                    builder.AddContent(188, flight.ArrivalCityName);
                    builder.AddMarkupContent(189, " 转机 | ");
                    if (!flight.IsSameTransitAirport)
                    {
                        builder.AddMarkupContent(190, "<span class=\"tip\">不同机场转机</span> ");
                        builder.AddMarkupContent(191, "<span> | </span>");
                    }
                    builder.AddMarkupContent(192, "停留时间：");
                    builder.AddContent(193, flight.TransitDurationName);
                    builder.CloseElement();
                    builder.AddMarkupContent(194, "<div style=\"text-align:right; width:100px;\" class=\"red--text text--lighten-1\"></div>");
                    builder.CloseElement();
                }
            }
        }
        else
        {
            builder.OpenComponent<MSkeletonLoader>(195);
            builder.AddAttribute(196, "Class", "mt-2 mb-2");
            builder.AddAttribute(197, "Elevation", (StringNumber)0);
            builder.AddAttribute(198, "Loading", true);
            builder.AddAttribute(199, "Type", "list-item-avatar-three-line");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// An economy tab appears when any fare's CabinClassName contains "Y". A business/first tab
    /// appears when any fare's CabinClassName equals "C" or "F". While loading, no tabs render. The
    /// tab selection is two-way bound to tabs.
    /// </summary>
    private void RenderCabinTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MCard>(202);
        builder.AddAttribute(203, "Style", "border-radius:10px;");
        builder.AddAttribute(204, "Elevation", (StringNumber)0);
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MTabs>(206);
            cardBuilder.AddAttribute(207, "Centered", true);
            cardBuilder.AddAttribute(208, "Value", tabs);
            cardBuilder.AddAttribute(209, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, (Action<StringNumber>)(value => tabs = value)));
            cardBuilder.AddAttribute(210, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                if (!loading)
                {
                    if (route.Fares.Count(q => q.CabinClassName.Contains("Y")) > 0)
                    {
                        tabsBuilder.OpenComponent<MTab>(211);
                        tabsBuilder.AddAttribute(212, "Value", (StringNumber)"JJC");
                        tabsBuilder.AddAttribute(213, "ChildContent", (RenderFragment)(tabBuilder => tabBuilder.AddMarkupContent(214, "经济舱")));
                        tabsBuilder.CloseComponent();
                    }
                    if (route.Fares.Count(q => q.CabinClassName == "C" || q.CabinClassName == "F") > 0)
                    {
                        tabsBuilder.OpenComponent<MTab>(215);
                        tabsBuilder.AddAttribute(216, "Value", (StringNumber)"GWC");
                        tabsBuilder.AddAttribute(217, "ChildContent", (RenderFragment)(tabBuilder => tabBuilder.AddMarkupContent(218, "公务头等舱")));
                        tabsBuilder.CloseComponent();
                    }
                }
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both tab items always render, and the filters decide their contents. JJC lists fares whose
    /// CabinClassName contains "Y" and contains neither "C" nor "F". GWC lists fares whose
    /// CabinClassName equals "C" or "F".
    /// </summary>
    private void RenderCabins(RenderTreeBuilder builder)
    {
        if (!loading)
        {
            builder.OpenComponent<MTabsItems>(222);
            builder.AddAttribute(223, "Value", tabs);
            builder.AddAttribute(224, "Style", "overflow:visible;");
            builder.AddAttribute(225, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<MTabItem>(226);
                itemsBuilder.AddAttribute(227, "Value", (StringNumber)"JJC");
                itemsBuilder.AddAttribute(228, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    foreach (var fare in route.Fares.Where(q => q.CabinClassName.Contains("Y") && !q.CabinClassName.Contains("C") && !q.CabinClassName.Contains("F")).ToList())
                        RenderCabin(itemBuilder, fare);
                }));
                itemsBuilder.CloseComponent();

                itemsBuilder.OpenComponent<MTabItem>(235);
                itemsBuilder.AddAttribute(236, "Value", (StringNumber)"GWC");
                itemsBuilder.AddAttribute(237, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    foreach (var fare in route.Fares.Where(q => q.CabinClassName == "C" || q.CabinClassName == "F").ToList())
                        RenderCabin(itemBuilder, fare);
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // While loading, ten skeleton rows fill the cabin area instead of the tab items.
        for (int i = 0; i < 10; i++)
        {
            builder.OpenComponent<MSkeletonLoader>(243);
            builder.AddAttribute(244, "Class", "mt-2 mb-2");
            builder.AddAttribute(245, "Elevation", (StringNumber)0);
            builder.AddAttribute(246, "Loading", true);
            builder.AddAttribute(247, "Type", "list-item-avatar-three-line");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each ComCabin gets its fare and the current mode. Its rules button opens the bottom sheet
    /// with the fare and all legs, its book button runs SelectRouteAndFee for this fare, and its
    /// over-standard link opens the item list dialog.
    /// </summary>
    private void RenderCabin(RenderTreeBuilder builder, ModelFlightRouteFare fare)
    {
        builder.OpenComponent<ComCabin>(229);
        builder.AddAttribute(230, "fare", fare);
        builder.AddAttribute(231, "IsBookOperate", IsBookOperate);
        builder.AddAttribute(232, "OnClickShowRules", EventCallback.Factory.Create<MouseEventArgs>(this, () => { refComFareRulesBottomSheet?.mShowRules(fare, route.Flights); }));
        builder.AddAttribute(233, "OnClickBookButton", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)(() => SelectRouteAndFee(fare))));
        builder.AddAttribute(234, "ShowOverStandardItems", EventCallback.Factory.Create<List<DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem>>(this, items => refComDialogOverStandardItems?.Show(items)));
        builder.CloseComponent();
    }


    /// <summary>
    /// All arguments are copied into fields first, even when key is null. The route argument is
    /// used only in exchange mode, and booking mode fetches the route by key instead.
    /// </summary>
    public async Task Show(bool IsBookOperate, int routeIndex, int routeCount, string key, Guid patch, decimal dayLowAmount, ModelOneFlightRoute? route = null)
    {
        this.IsBookOperate = IsBookOperate;
        this.routeIndex = routeIndex;
        this.routeCount = routeCount;
        this.key = key;
        this.patch = patch;
        this.dayLowAmount = dayLowAmount;


        // 有值时为 预定/改签 流程调用
        if (key != null)
        {

            try
            {
                // The spinner appears and the dialog opens in the loading state, and the
                // one-second wait lets that skeleton view render before the route is fetched or
                // assigned.
                _popSvc.ShowProgressCircular();

                dialog = true;
                loading = true;
                StateHasChanged();
                await Task.Delay(1000);
  
                // 预定
                if (IsBookOperate)
                {
                    // 重导向回来时需要重请求
                    var resCabin = await _flightApi.GetFlightDetail(key);

                    // A failed request clears the route, so the previous route's fares are not shown
                    // and the warning below is given.
                    this.route = resCabin.Success ? resCabin.Dto : null;
                }
                else
                {
                    // 改签
                    this.route = route;
                }

               

                // This is the lowest TotalAmount among this route's fares, for example 980 from
                // fares of 980, 1200 and 3500. A null route gives 0. An empty Fares list makes Min
                // throw; the catch below then closes the dialog and shows the error.
                flightLowAmount = this.route?.Fares.Min(q => q.TotalAmount) ?? 0;


                // 设置预算最低价和预订人数
                this.route?.Fares.ForEach(fare =>
                {
                    // Every fare gets a passenger count: the searched passengers when booking, or
                    // the checked tickets when exchanging. mCabinStandard then evaluates the fare
                    // with the day low and route low amounts, which is why flightLowAmount is
                    // computed first.
                    fare.PassengerCount = IsBookOperate ? flightState.SearchRq.Passengers.Count() : flightState.ExchangeRq.CheckedTickets.Count();
                    FlightStandardHelper.mCabinStandard(IsBookOperate, flightState, this.route, fare, dayLowAmount, flightLowAmount);
                });

                // 重载数据超时时，不再显示
                if (this.route == null)
                {
                    // 数据超时时，提示选择航班
                    await _popSvc.ShowToast("未获取到舱位数据，请重新查询和选择航班", AlertTypes.Warning);
                    // Closing the dialog here still lets the code below run. With a null route,
                    // the tab falls through to "JJC".
                    dialog = false;
                }

                // 安全性判断，不存在高舱中转
                if(this.route != null && this.route.Fares.Count(q=>q.CabinClassName.Contains("Y") ) == 0)
                {
                    // The starting tab is GWC only when no fare contains "Y" and at least one is
                    // exactly "C" or "F". For example, fares "C" and "F" open on GWC. Fares "Y"
                    // and "C", or no matching fares at all, open on JJC.
                    if(this.route != null && this.route.Fares.Count(q => q.CabinClassName == "C" || q.CabinClassName == "F") > 0)
                        tabs = "GWC";
                    else
                        tabs = "JJC";
                    
                }
                else
                    tabs = "JJC";

                loading = false;
               

            }
            catch (Exception ex)
            {
                // Any exception while loading closes the dialog and is shown as a toast.
                dialog = false;
                loading = false;
                await _popSvc.ShowToast(ex.Message, AlertTypes.Warning);
            }
            finally
            {
                // Runs on success and on failure alike, so the spinner is always removed and the
                // skeletons never stay on screen.
                _popSvc.HideProgressCircular();
                loading = false;
            }

        }

        

        // Re-renders in every case, including a null key where only the fields changed.
        StateHasChanged();
    }


    protected override void OnParametersSet()
    {
        // Adds nothing to the base behaviour.
        base.OnParametersSet();
    }




    /// <summary>
    /// Holds the selected tab value, "JJC" or "GWC". MTabs and MTabsItems both read it, so the
    /// visible item follows the tab selection.
    /// </summary>
    StringNumber tabs = "JJC";


    /// <summary>
    /// 选择指定航程
    /// </summary>
    /// <returns></returns>
    public async Task SelectRouteAndFee(DtoFlightRouteRet.DtoFlightRouteFare selectedFare)
    {
        // 1.可预订数量判断
        if (IsBookOperate && flightState.SearchRq.Passengers.Count > selectedFare.FareBasises.Min(q => q.CabinQuantity))
        {
            // Seats left for a fare are the smallest CabinQuantity across its FareBasises. For
            // example, quantities 5 and 2 with 3 passengers give 3 > 2, so the booking stops. The
            // dialog result is not used, and both buttons end the method.
            var result = await _popSvc.ConfirmAsync(param =>
            {
                param.Title = "座位不足";
                param.Content = "预订人数超过了您所选择的舱位和价格对应的座位数量，无法完成预订";
                param.OkText = "放弃";
                param.CancelText = "取消";
            });

            return;
        }

        // 2.待改签数量判断
        if (!IsBookOperate && flightState.ExchangeRq.CheckedTickets.Count > selectedFare.FareBasises.Min(q => q.CabinQuantity))
        {
            // The same seat rule for exchanges, comparing the number of checked tickets with the
            // smallest CabinQuantity.
            var result = await _popSvc.ConfirmAsync(param =>
            {
                param.Title = "座位不足";
                param.Content = "待改签票数超过了您所选择的舱位和价格对应的座位数量，无法完成预订";
                param.OkText = "放弃";
                param.CancelText = "取消";
            });

            return;
        }

        // 3.起飞前时间警告提示
        double hours = (this.route?.Flights?.FirstOrDefault()?.DepartureUtcTime - DateTime.UtcNow)?.TotalHours ?? 7;
        double minutes = (this.route?.Flights?.FirstOrDefault()?.DepartureUtcTime - DateTime.UtcNow)?.TotalMinutes ?? 60;
        hours = Math.Ceiling(hours);
        // Both values are rounded up. A departure 40.5 minutes away gives 1 hour and 41 minutes.
        // Because 1 is not more than 1, the text reads "不足 41 分钟". A departure 5.2 hours away
        // reads "不足 6 小时".
        minutes = Math.Ceiling(minutes);
        // The warning appears when the rounded hours are 6 or fewer. Only the OK button (true)
        // lets the booking continue.
        if (hours <= 6)
        {
            var result = await _popSvc.ConfirmAsync(param =>
            {
                param.Title = "临近航班起飞时间预订提醒";
                param.ContentContent = (b) => {
                    b.AddMarkupContent(0, $"&#9830 距航班起飞时间 <span style=\"color:#FF5722\">不足 {(hours > 1 ?  hours + " 小时" : minutes + " 分钟")}</span><br/>");
                    b.AddMarkupContent(1, "&#9830 下单前请务必确认出票后有足够时间办理值机手续，以免误机无法出行<br/>");
                    b.AddMarkupContent(2, "&#9830 若出票失败，订单自动取消并全额退款<br/>");
                    b.AddMarkupContent(2, "&#9830 <span style=\"color:#FF5722\">若出票成功，无法登机，退改损失需自行承担</span>");
                };

                param.OkText = "已知晓并确认预订";
                param.CancelText = "放弃";
            });

            // 不等于真或放弃时，不进行下一步处理
            if (!result)
                return;
        }


        // 重导向为往返程时
        if (routeIndex > 0)
        {
            // 去程到达时间早于往返程时
            double intervalHours = ((this.route?.DepartureTime) - flightState.SearchRss[routeIndex - 1]?.SelectedRouteAndFare?.SelectedRoute?.ArrivalTime)?.TotalHours ?? 0;
            // The gap is this route's departure minus the arrival time of the route already chosen
            // at routeIndex - 1, in hours. For example, an arrival at 10:00 and a departure at
            // 11:30 give 1.5 and the booking is blocked. A departure at 09:00 gives -1 and is
            // rejected as earlier. A departure at 13:00 gives 3 and passes.
            if (intervalHours <= 2 && intervalHours >= 0)
            {
                var result = await _popSvc.ConfirmAsync(param =>
                {
                    param.Title = "航班时间间隔限制";
                    param.Content = "该航班和前航班时间间隔不足2小时，无法线上预订";
                    param.OkText = "放弃";
                    param.CancelText = "取消";
                });

                // Either button ends the method, because the result is not checked.
                return;

            }
            else if (intervalHours < 0)
            {
                // 往返程日期验证，回程航班日期小于去程航班时，不允许预订
                var result = await _popSvc.ConfirmAsync(param =>
                {
                    param.Title = "航班时间间隔限制";
                    param.Content = "回程航班早于去程航班，无法线上预订";
                    param.OkText = "放弃";
                    param.CancelText = "取消";
                });

                return;

            }

        }

        // Without flight state the method returns early, with nothing saved and no navigation.
        if (flightState != null)
        {
            // 保存选择的路线
            if (flightState.SearchRss != null && routeIndex < flightState.SearchRss.Count)
            {
                // The selection is written before the over-standard checks, so it stays stored
                // even when those checks stop the booking. Only this route is kept, not the full
                // search results.
                flightState.SearchRss[routeIndex].SelectedRouteAndFare = new SelectedRouteAndFare()
                {
                    DepartureCityIdInApproval = flightState.SearchRss[routeIndex].Departure?.CityIdInApproval,
                    ArrivalCityIdInApproval = flightState.SearchRss[routeIndex].Arrive?.CityIdInApproval,
                    SelectedRoute = route, // 仅缓存选择的路线非其他路线
                    DayLowAmount = dayLowAmount,
                    SelectedFare = selectedFare,
                    FlightLowAmount = flightLowAmount,
                };

            }

            // 4.是否有不可预订超标项判断
            if (selectedFare.OverStandards.Count > 0)
            {
                // A passenger counts as blocked when any of their items is 不允许预订 or
                // 需审批. Items are grouped by PassengerRph, so a passenger with several such
                // items counts once. For example, 3 passengers with two blocked gives 2.
                int notAllowBookPassengerCount = 0;
                // mPassengerStandard refreshes the passenger rules in the flight state before the
                // blocked passengers are counted.
                if (IsBookOperate)
                {
                    // 验证不可预订人员构成
                    FlightStandardHelper.mPassengerStandard(flightState);

                    // 超标不可预订人员数量， 此数据在每次点击舱位按钮后都会进行更新
                    notAllowBookPassengerCount = selectedFare.OverStandards
                                                    .GroupBy(q => q.PassengerRph)
                                                    .Where(t => t.Any(q => q.Method == EnumControlMethod.不允许预订 || q.Method == EnumControlMethod.需审批))
                                                    .Count();


                    // All passengers blocked means the booking cannot go on. The text adds 全部 only
                    // when there is more than one passenger. The cancel button opens the
                    // over-standard list, and both buttons return.
                    if (selectedFare.PassengerCount > 0 && notAllowBookPassengerCount >= selectedFare.PassengerCount)
                    {
                        // 弹出提示
                        var result = await _popSvc.ConfirmAsync(param =>
                        {
                            param.Title = "超标不可预订提醒";
                            param.Content = $"出行人{(notAllowBookPassengerCount >= selectedFare.PassengerCount && selectedFare.PassengerCount > 1 ? "全部" : "")}超标，无法继续预订，请选择不超标的产品进行预订";
                            param.OkText = "放弃";
                            param.CancelText = "查看超标内容";
                        });

                        if (!result)
                            refComDialogOverStandardItems?.Show(selectedFare.OverStandards);

                        return;
                    }
                    else
                    {
                        // When only some passengers are blocked, or items only warn, a confirm
                        // appears. Its OK button (放弃, true) stops the booking and its cancel
                        // button (继续预订, false) continues to navigation.
                        var result = await _popSvc.ConfirmAsync(param =>
                        {
                            param.Title = "超标可预订提醒";
                            // "部分" compares the number of passengers with items with the passenger
                            // count. For example, 2 passengers and one of them with two warning-only
                            // items gives 1 < 2, which shows "部分".
                            param.Content = $"{(selectedFare.OverStandards.Select(q => q.PassengerRph).Distinct().Count() < selectedFare.PassengerCount ? "部分" : "")}人员超标,是否继续预订";
                            param.OkText = "放弃";
                            param.CancelText = "继续预订";
                        });

                        if (result)
                            return;
                    }
                }
                else
                {
                    // 验证不可预订票
                    FlightStandardHelper.mTicketStandard(flightState);

                    // 超标不可预订人员数量， 此数据在每次点击舱位按钮后都会进行更新
                    notAllowBookPassengerCount = selectedFare.OverStandards
                                                    .GroupBy(q => q.PassengerRph)
                                                    .Where(t => t.Any(q => q.Method == EnumControlMethod.不允许预订 || q.Method == EnumControlMethod.需审批))
                                                    .Count();


                    // The exchange path mirrors the booking path but counts blocked tickets after
                    // mTicketStandard has refreshed the ticket rules.
                    if (selectedFare.PassengerCount > 0 && notAllowBookPassengerCount >= selectedFare.PassengerCount)
                    {
                        // 弹出提示
                        var result = await _popSvc.ConfirmAsync(param =>
                        {
                            param.Title = "超标不可预订提醒";
                            param.Content = $"出行人{(notAllowBookPassengerCount >= selectedFare.PassengerCount && selectedFare.PassengerCount > 1 ? "全部" : "")}超标，无法继续预订，请选择不超标的产品进行预订";
                            param.OkText = "放弃";
                            param.CancelText = "查看超标内容";
                        });

                        if (!result)
                            refComDialogOverStandardItems?.Show(selectedFare.OverStandards);

                        return;
                    }
                    else
                    {
                        // Same confirm as in booking: true stops the booking and false continues.
                        var result = await _popSvc.ConfirmAsync(param =>
                        {
                            param.Title = "超标可预订提醒";
                            param.Content = $"{(selectedFare.OverStandards.Select(q => q.PassengerRph).Distinct().Count() < selectedFare.PassengerCount ? "部分" : "")}人员超标,是否继续预订";
                            param.OkText = "放弃";
                            param.CancelText = "继续预订";
                        });

                        if (result)
                            return;
                    }
                }
            }
        }
        else
        {
            return;
        }

        // Navigation after all checks pass. In booking mode with routes still to choose, it goes
        // to the next route's list. For example, routeIndex 0 of 2 goes to /flight-list/{patch}/1.
        // The last route goes to the booking page, and an exchange goes to the exchange page. The
        // dialog is closed first in each case.
        if (IsBookOperate)
        {
            if (routeIndex + 1 < routeCount)
            {
                dialog = false;
                _navManager.NavigateTo($"/flight-list/{patch}/{(routeIndex + 1)}", false, false);
            }
            else
            {
                dialog = false;
                _navManager.NavigateTo($"/flight-book/{patch}", false, false);
            }
        }
        else
        {
            dialog = false;
            _navManager.NavigateTo($"/flight-exchange/{patch}", false, false);
        }

        StateHasChanged();

    }




    /// <summary>
    /// Closes the dialog from the toolbar button. The EventCallback re-renders after it returns.
    /// </summary>
    private void mBack()
    {
        dialog = false;
    }



    /// <summary>
    /// Holds the location-changing registration so that Dispose can remove the handler.
    /// </summary>
    IDisposable? registration;

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Registered once, on the first render only, so repeated renders do not add more
            // handlers.
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    /// <summary>
    /// While the dialog is open and the fare rules sheet exists but is not showing, any navigation
    /// is cancelled and the dialog is closed instead. A second back then leaves the page. When the
    /// sheet is showing, or no reference has been captured yet, navigation goes ahead untouched.
    /// </summary>
    ValueTask OnLocationChanging(LocationChangingContext context)
    {
        if (refComFareRulesBottomSheet != null && !refComFareRulesBottomSheet.currentFare.Show)
        {
            // 监听是否左滑操作，左滑操作弹窗关闭导致OnDismiss未触发，会引起下层弹窗保持弹出状态，所以在此处进行一次判断，仅当直接操作箭头返回上层时不干预。
            if (dialog)
            {
                dialog = false;

                context.PreventNavigation();
                StateHasChanged();
            }

        }
        return ValueTask.CompletedTask;

    }

    /// <summary>
    /// Clears the dialog flag, removes the StateHasChanged handler from flightState.OnChange and
    /// disposes the navigation registration, so the handler does not outlive the component.
    /// </summary>
    public void Dispose()
    {
        dialog = false;

        flightState.OnChange -= StateHasChanged;
        registration?.Dispose();
    }

}
