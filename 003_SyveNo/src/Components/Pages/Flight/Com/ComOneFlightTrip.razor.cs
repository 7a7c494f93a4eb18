/*
 * Renders one flight segment of an order as a card. The card has a header with route and segment
 * chips, the date, the weekday and the city pair. Below that is a row with departure, a duration
 * or stopover block, and arrival, followed by a line for airline, flight number, codeshare,
 * aircraft and meal. When there is a layover, a transfer notice is placed after the card. All data
 * comes from parameters: the segment in flight.DtoFlightTrip with its Extended details, and the
 * route counts that pick the labels. BuildRenderTree writes the markup by hand and hands the two
 * chip bodies to RenderRouteLabel and RenderTripIndexLabel as render fragments.
 */
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using System.Text.Json;
using ModelFlightOrderDetailsFlightTrip = SyveNo.Components.Pages.Flight.Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute.ModelFlightOrderDetailsFlightTrip;

namespace SyveNo.Components.Pages.Flight.Com;

[Authorize]
public class ComOneFlightTrip : ComponentBase
{
    /// <summary>
    /// The logo file name is appended to this base, for example "ca.png" for flight number
    /// "CA1234".
    /// </summary>
    private const string AirlineLogoBaseUrl = "https://airline-logos.example/airlines/";

    [Parameter]
    public int routeIndex { get; set; } // 行程序号

    [Parameter]
    public int routeCount { get; set; } // 行程总段数

    [Parameter]
    public bool isTransit { get; set; } // 是否中转 由父组件传入并判断

    [Parameter]
    public bool isRoundTrip { get; set; } // 是否往返行程，由父组件传入并判断

    /// <summary>
    /// Starts as an empty object, so the component has a value to read before the parent supplies
    /// one.
    /// </summary>
    [Parameter]
    public ModelFlightOrderDetailsFlightTrip flight { get; set; } = new();

    /// <summary>
    /// The default of 2 means the segment-index chip and the joined chip style are used unless the
    /// parent passes 1 or less.
    /// </summary>
    [Parameter]
    public int flightCount { get; set; } = 2;

    [Inject]
    IPopupService _popSvc { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals per source location, as Blazor's diffing requires.
    /// Numbers 11 to 17 and 23 to 25 live in the two fragment methods, and new markup should take
    /// unused numbers rather than computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "oneFlight");

        // 标题：行程标签、日期、城市
        builder.OpenElement(2, "div");
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "mr-2");

        // With one flight, the orange chip is fully rounded. Otherwise only its left corners are
        // rounded, so that it butts against the outlined chip at 65, which rounds only its right
        // corners.
        var labelStyle = flightCount <= 1
            ? "padding:0 3px;border-radius:3px;"
            : "padding:0 3px;border-radius:3px 0 0 3px;";
        builder.OpenComponent<MChip>(5);
        builder.AddComponentParameter(6, "Dark", true);
        builder.AddComponentParameter(7, "Color", "orange");
        builder.AddComponentParameter(8, "XSmall", true);
        builder.AddComponentParameter(9, "Style", labelStyle);
        // The method group becomes a RenderFragment that the chip invokes when it renders, so the
        // label reflects the current parameter values.
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderRouteLabel);
        builder.CloseComponent();

        // The segment-index chip is shown only for multi-flight routes, matching the border style
        // chosen above.
        if (flightCount > 1)
        {
            builder.OpenComponent<MChip>(18);
            builder.AddComponentParameter(19, "Outlined", true);
            builder.AddComponentParameter(20, "XSmall", true);
            builder.AddComponentParameter(21, "Style", "padding:0 3px;border-radius:0 3px 3px 0; margin-left:0; margin-right:10px; background:#fff;");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)RenderTripIndexLabel);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // trip is dereferenced directly, while every Extended field is read through ?. so that
        // missing extended data renders as empty text.
        var trip = flight.DtoFlightTrip;
        var extended = trip.Extended;

        builder.AddMarkupContent(26, "\r\n    ");
        builder.OpenElement(27, "span");
        builder.AddAttribute(28, "class", "whiteTransparentBg");
        builder.OpenElement(29, "b");
        // The "MM月dd日" format gives zero-padded month and day, for example "03月07日".
        builder.AddContent(30, trip.DepartureTime.ToString("MM月dd日"));
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n      ");
        builder.OpenElement(32, "span");
        builder.AddAttribute(33, "style", "color:#999;");
        builder.AddContent(34, global::Common.DateHelper.ToChineseString(trip.DepartureTime.DayOfWeek));
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n      ");
        builder.OpenElement(36, "b");
        builder.AddContent(37, extended?.DepartureCityName);
        builder.CloseElement();
        builder.AddContent(38, " - ");
        builder.OpenElement(39, "b");
        builder.AddContent(40, extended?.ArrivalCityName);
        builder.CloseElement();
        builder.CloseElement();
        // This closes the header div. The spans above hold the date, the weekday and the
        // "departure - arrival" city names.
        builder.CloseElement();

        // 内容：出发、时长、到达
        builder.AddMarkupContent(41, "\r\n  ");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "content");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "style", "display:flex; margin-bottom:10px;");

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "departure");
        builder.OpenElement(48, "b");
        builder.AddAttribute(49, "class", "time whiteTransparentBg");
        builder.OpenElement(50, "span");
        builder.AddAttribute(51, "class", "whiteTransparentBg");
        builder.AddContent(52, trip.DepartureTime.ToString("HH:mm"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(53, "<br>\r\n        ");
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "airport whiteTransparentBg");
        builder.OpenElement(56, "span");
        builder.AddAttribute(57, "class", "whiteTransparentBg");
        // Removes the substring "国际" from the airport name before showing it, followed by the
        // terminal.
        builder.AddContent(58, extended?.DepartureAirportName?.Replace("国际", ""));
        builder.AddMarkupContent(59, "\r\n            ");
        builder.AddContent(60, extended?.DepartureTerminal);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(61, "\r\n      ");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "duration line-arrow");
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "durationContent");
        var stopovers = extended?.Stopovers;
        // With no stopovers, the direct block shows the duration and the distance in kilometres.
        // With exactly one, it shows the total duration, the stop city and the stop time. With
        // more, it shows only a "multiple stops" label.
        if (stopovers == null || stopovers.Count == 0)
        {
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "direct");
            builder.OpenElement(68, "span");
            builder.AddAttribute(69, "class", "whiteTransparentBg");
            builder.AddContent(70, extended?.DurationName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n            ");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "style", "margin-top:10px;");
            builder.OpenElement(74, "span");
            builder.AddAttribute(75, "class", "whiteTransparentBg");
            builder.AddContent(76, extended?.Tpm);
            builder.AddMarkupContent(77, " 公里");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (stopovers.Count == 1)
        {
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "whiteTransparentBg");
            builder.AddMarkupContent(80, "\r\n                总");
            // extended is read without ?. here because a non-null stopovers list implies extended
            // is not null.
            builder.AddContent(81, extended.DurationName);
            builder.CloseElement();
            builder.AddMarkupContent(82, "\r\n              ");
            builder.OpenElement(83, "i");
            builder.AddAttribute(84, "class", "whiteTransparentBg");
            builder.AddContent(85, stopovers[0].StopCityName);
            builder.AddMarkupContent(86, " 经停");
            builder.CloseElement();
            builder.AddMarkupContent(87, "\r\n              ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "whiteTransparentBg");
            builder.AddMarkupContent(90, "\r\n            停");
            builder.AddContent(91, stopovers[0].StopTimeName);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(92, "<i class=\"whiteTransparentBg\">多次经停</i>");
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(93, "\r\n      ");
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "arrive");
        builder.OpenElement(96, "b");
        builder.AddAttribute(97, "class", "time");
        builder.OpenElement(98, "span");
        builder.AddAttribute(99, "class", "whiteTransparentBg");
        builder.AddContent(100, trip.ArrivalTime.ToString("HH:mm"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(101, "<br>\r\n        ");
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "airport");
        builder.OpenElement(104, "span");
        builder.AddAttribute(105, "class", "whiteTransparentBg");
        builder.AddContent(106, extended?.ArrivalAirportName?.Replace("国际", ""));
        builder.AddMarkupContent(107, "\r\n            ");
        builder.AddContent(108, extended?.ArrivalTerminal);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // This closes the flex row that holds the departure, duration and arrival blocks.
        builder.CloseElement();

        // 航司、航班号、共享、机型、餐食
        builder.AddMarkupContent(109, "\r\n    ");
        builder.OpenElement(110, "span");
        builder.AddAttribute(111, "class", "whiteTransparentBg grey--text text--darken-1");
        builder.OpenElement(112, "img");
        // The logo name is the first two characters of the flight number, lowercased. If
        // FlightNumber is null, the whole chain yields null and the path becomes the base followed
        // by ".png".
        builder.AddAttribute(113, "src", AirlineLogoBaseUrl + trip.FlightNumber?.Substring(0, 2).ToLower() + ".png");
        builder.AddAttribute(114, "class", "airlineSmallPic");
        builder.CloseElement();
        builder.AddContent(115, " ");
        builder.AddContent(116, extended?.AirlineName);
        builder.AddMarkupContent(117, " <span></span> ");
        builder.AddContent(118, trip.FlightNumber);
        // The codeshare details, marked in red, follow only when a codeshare number is present,
        // together with the operating carrier name and number.
        if (!string.IsNullOrWhiteSpace(extended?.CodeShareNumber))
        {
            builder.AddMarkupContent(119, "<span> | </span>\r\n        ");
            builder.AddMarkupContent(120, "<span class=\"share  red--text text--lighten-3\">共享航班 </span>\r\n        ");
            builder.OpenElement(121, "span");
            builder.AddMarkupContent(122, "实际乘坐 ");
            builder.AddContent(123, extended?.CarrierName);
            builder.AddContent(124, " ");
            builder.AddContent(125, extended?.CodeShareNumber);
            builder.CloseElement();
        }
        if (!string.IsNullOrWhiteSpace(extended?.AircraftModelDesc))
        {
            builder.AddMarkupContent(126, "<span> | </span>");
            builder.AddContent(127, extended?.AircraftModelDesc);
        }
        // The meal flag is derived only from whether MealName has text. Any non-blank name shows
        // "有餐", and otherwise "无餐" is shown.
        builder.AddMarkupContent(128, "<span> | </span>");
        if (!string.IsNullOrWhiteSpace(extended?.MealName))
        {
            builder.AddMarkupContent(129, "<span>有餐</span>");
        }
        else
        {
            builder.AddMarkupContent(130, "<span>无餐</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        // This closes the outer oneFlight div opened at 44, so the transfer block below is
        // rendered as a sibling after the card, not inside it.
        builder.CloseElement();

        // 中转信息
        if (extended?.TransitDuration > 0)
        {
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "whiteTransparentBg zzInfoBg");
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "style", "width:100%;");
            builder.OpenElement(135, "b");
            builder.AddContent(136, extended.ArrivalCityName);
            builder.AddMarkupContent(137, " 转机");
            builder.CloseElement();
            builder.AddMarkupContent(138, " |\r\n");
            // Only an explicit false adds the different-airport tip and its separator before the
            // layover time.
            if (extended.IsSameTransitAirport == false)
            {
                builder.AddMarkupContent(139, "<span class=\"tip\">不同机场转机</span> ");
                builder.AddMarkupContent(140, "<span> | </span>");
            }
            builder.AddMarkupContent(141, "      停留时间：");
            builder.AddContent(142, extended.TransitDurationName);
            builder.CloseElement();
            builder.AddMarkupContent(143, "\r\n    <div style=\"text-align:right; width:100px;\"></div>");
            builder.CloseElement();
        }
    }

    /// <summary>
    /// A single route always reads "单程". A two-route round trip reads "去程" for routeIndex 1 and
    /// "回程" for any other index. Every other case reads "第N程", for example routeIndex 3 gives
    /// "第3程".
    /// </summary>
    private void RenderRouteLabel(RenderTreeBuilder builder)
    {
        if (routeCount == 1)
        {
            builder.AddMarkupContent(11, "<span>单程</span>");
            return;
        }

        builder.OpenElement(12, "span");
        if (routeCount == 2 && isRoundTrip)
        {
            builder.AddContent(13, routeIndex == 1 ? "去程" : "回程");
        }
        else
        {
            builder.AddMarkupContent(15, "第");
            builder.AddContent(16, routeIndex);
            builder.AddMarkupContent(17, "程");
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Builds "中转 第N段" from flight.TripIndex, for example TripIndex 2 gives "中转 第2段". It is used
    /// only when flightCount is above 1.
    /// </summary>
    private void RenderTripIndexLabel(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(23, "\r\n          中转 第");
        builder.AddContent(24, flight.TripIndex);
        builder.AddMarkupContent(25, "段\r\n        ");
    }
}
