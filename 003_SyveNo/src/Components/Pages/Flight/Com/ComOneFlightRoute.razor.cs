/*
 * Renders a flight order's routes as cards, building the render tree by hand instead of with
 * markup. For each route, BuildRenderTree calls RenderRoute, which shows one ComOneFlightTrip per
 * trip, a fare summary and a button that opens a bottom sheet. The sheet, built by
 * RenderRuleSheet, has one tab per trip, and each tab's refund and reissue tables come from
 * RenderTripRules. Whether a sheet is open and which tab is selected are kept on the route objects
 * themselves (RuleBottomSheet, RuleTab), so that state lives in the caller's list. After the first
 * render a location-changing handler is registered: while any sheet is open, a navigation attempt
 * only closes the sheets. Dispose releases that handler.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StringNumber = BlazorComponent.StringNumber;

namespace SyveNo.Components.Pages.Flight.Com;

//单行程 的机票行程 (异地的Route)
[Authorize]
public class ComOneFlightRoute : ComponentBase, IDisposable
{
    /// <summary>
    /// The component writes RuleBottomSheet and RuleTab back onto these route objects, so the
    /// caller that owns the list sees those changes. Rendering iterates the list without a null
    /// check, and the default is an empty list.
    /// </summary>
    [Parameter] public List<Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute> flightRoutes { get; set; } = new();

    /// <summary>
    /// Used only to register the location-changing handler in OnAfterRender.
    /// </summary>
    [Inject] NavigationManager _navManager { get; set; } = null!;
    [Inject] IPopupService _popSvc { get; set; } = null!;

    /// <summary>
    /// Inline style for a rule entry whose flag in row 2 of the matrix reads "false". It strikes
    /// the entry through and greys it.
    /// </summary>
    private const string StruckStyle = "text-decoration:line-through;color:#999";

    /// <summary>
    /// Sequence numbers are fixed per source position, so every loop iteration reuses the same
    /// numbers. Blazor's diff then matches repeated cards and trips by their order. Each route
    /// becomes a flat MCard (Elevation 0, class flightCard) that wraps a div.box and an inner
    /// MContainer filled by RenderRoute.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MContainer>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(routesBuilder =>
        {
            foreach (var route in flightRoutes)
            {
                routesBuilder.OpenComponent<MCard>(2);
                routesBuilder.AddComponentParameter(3, "Elevation", (StringNumber)0);
                routesBuilder.AddComponentParameter(4, "Class", "flightCard");
                routesBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenElement(6, "div");
                    cardBuilder.AddAttribute(7, "class", "box");
                    cardBuilder.OpenComponent<MContainer>(8);
                    // The lambda captures the foreach variable, which C# makes fresh for each
                    // iteration, so each card's fragment renders its own route when it runs later.
                    cardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(routeBuilder => RenderRoute(routeBuilder, route)));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();
                }));
                routesBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// True only when there are exactly two routes and the first trip of route 0 departs from the
    /// city where the last trip of route 1 arrives. Example: route 0 goes Beijing→Shanghai and
    /// route 1 goes Shanghai→Beijing, so the result is true. With three routes it is false whatever
    /// the cities are. The check expects each route to have at least one trip with a non-null
    /// Extended.
    /// </summary>
    private bool IsRoundTrip()
    {
        return flightRoutes != null && flightRoutes.Count == 2
            && flightRoutes[0].FlightTrips[0].DtoFlightTrip.Extended.DepartureCityName
               == flightRoutes[1].FlightTrips[flightRoutes[1].FlightTrips.Count - 1].DtoFlightTrip.Extended.ArrivalCityName;
    }

    private void RenderRoute(RenderTreeBuilder builder, Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute route)
    {
        // Each trip gets its own ComOneFlightTrip. Each one receives the route's index, the total
        // number of routes, the number of trips in this route and the round-trip flag. IsRoundTrip
        // is evaluated again for every trip.
        foreach (var trip in route.FlightTrips)
        {
            builder.OpenComponent<ComOneFlightTrip>(10);
            builder.AddComponentParameter(11, "flight", trip);
            builder.AddComponentParameter(12, "routeIndex", route.RouteIndex);
            builder.AddComponentParameter(13, "routeCount", flightRoutes?.Count ?? 0);
            builder.AddComponentParameter(14, "flightCount", route.FlightTrips.Count);
            builder.AddComponentParameter(15, "isRoundTrip", IsRoundTrip());
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "selectedFareBox");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "oneFare");

        builder.OpenElement(20, "div");
        // Each trip gives one line, "CabinLevelName(ShowCabinCode)". The lines are joined with
        // <br/> and added as a MarkupString, so the separators render as line breaks. When
        // Extended is null, both null parts concatenate as empty and that line shows only "()".
        builder.AddContent(21, new MarkupString(string.Join("<br/>", route.FlightTrips
            .Select(q => q.DtoFlightTrip.Extended?.CabinLevelName + "(" + q.DtoFlightTrip.Extended?.ShowCabinCode + ")")
            .ToList())));
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n              ");

        builder.OpenElement(23, "div");
        // The selector returns a nullable value, so Max skips nulls and gives null when every trip
        // has no discount or the route has no trips. A null maxDiscount fails the "> 0" test and
        // the div stays empty. A value of 10 shows the full-price label. Any other positive value,
        // such as 8.5, shows as "8.5折".
        var maxDiscount = route.FlightTrips.Max(q => q.DtoFlightTrip.FareExtended?.Discount);
        if (maxDiscount > 0)
        {
            builder.AddContent(24, maxDiscount == 10 ? "全价" : maxDiscount + "折");
        }
        builder.CloseElement();
        builder.AddMarkupContent(25, "\r\n              ");

        builder.OpenElement(26, "div");
        builder.OpenComponent<MButton>(27);
        builder.AddComponentParameter(28, "Text", true);
        builder.AddComponentParameter(29, "Color", "primary");
        builder.AddComponentParameter(30, "Rounded", true);
        builder.AddComponentParameter(31, "Small", true);
        // The callback is created with this component as receiver, so after it sets the flag the
        // component re-renders and the bottom sheet receives Value = true.
        builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { route.RuleBottomSheet = true; }));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddMarkupContent(34, "退改签及行李");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(35, "\r\n\r\n\r\n                ");

        // Value and ValueChanged bind the sheet two-way to route.RuleBottomSheet. When the sheet
        // closes itself, for example on an outside click, the flag is written back, and the next
        // render stays consistent.
        builder.OpenComponent<MBottomSheet>(36);
        builder.AddComponentParameter(37, "Value", route.RuleBottomSheet);
        builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { route.RuleBottomSheet = value; }));
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(sheetBuilder => RenderRuleSheet(sheetBuilder, route)));
        builder.CloseComponent();

        // The three closes end, in order, the div that holds the button and the sheet, the oneFare
        // div and the selectedFareBox div. The bottom sheet is therefore nested inside the
        // button's div.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the sheet's content: a dense toolbar with a title and a close icon, then tabs with
    /// one tab per trip. MTabs and MTabsItems both read route.RuleTab, but only MTabs writes it
    /// back. After a tab click re-renders the component, MTabsItems shows the matching trip's
    /// rules.
    /// </summary>
    private void RenderRuleSheet(RenderTreeBuilder builder, Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute route)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "BottomSheetBox");

        builder.OpenComponent<MToolbar>(42);
        builder.AddComponentParameter(43, "Dense", true);
        builder.AddComponentParameter(44, "Elevation", (StringNumber)0);
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<MToolbarTitle>(46);
            toolbarBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(48, "退改规则及行李信息");
            }));
            toolbarBuilder.CloseComponent();
            toolbarBuilder.AddMarkupContent(49, "\r\n                                             ");
            toolbarBuilder.OpenComponent<MSpacer>(50);
            toolbarBuilder.CloseComponent();
            toolbarBuilder.AddMarkupContent(51, "\r\n                                             ");
            toolbarBuilder.OpenComponent<MButton>(52);
            toolbarBuilder.AddComponentParameter(53, "Icon", true);
            // Closes only this route's sheet by clearing its flag. The MBottomSheet picks the
            // change up on the re-render that the callback triggers.
            toolbarBuilder.AddComponentParameter(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { route.RuleBottomSheet = false; }));
            toolbarBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MIcon>(56);
                buttonBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddContent(58, "mdi-close-circle");
                }));
                buttonBuilder.CloseComponent();
            }));
            toolbarBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(59, "\r\n                    ");

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "content flightRulesBox pt-1");

        builder.OpenComponent<MTabs>(62);
        builder.AddComponentParameter(63, "Value", route.RuleTab);
        builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, value => { route.RuleTab = value; }));
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(tabsBuilder =>
        {
            foreach (var trip in route.FlightTrips)
            {
                tabsBuilder.OpenComponent<MTab>(66);
                // The tab's Value is the trip's TripIndex. It must match the Value given to the
                // MTabItem for the same trip below, so that selecting a tab shows that trip's
                // rules.
                tabsBuilder.AddComponentParameter(67, "Value", (StringNumber)trip.TripIndex);
                tabsBuilder.AddAttribute(68, "ChildContent", (RenderFragment)(tabBuilder =>
                {
                    tabBuilder.AddContent(69, trip.DtoFlightTrip.Extended?.DepartureCityName);
                    tabBuilder.AddContent(70, " - ");
                    tabBuilder.AddContent(71, trip.DtoFlightTrip.Extended?.ArrivalCityName);
                }));
                tabsBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(72, "\r\n\r\n                      ");

        builder.OpenComponent<MTabsItems>(73);
        builder.AddComponentParameter(74, "Value", route.RuleTab);
        builder.AddAttribute(75, "ChildContent", (RenderFragment)(itemsBuilder =>
        {
            foreach (var trip in route.FlightTrips)
            {
                itemsBuilder.OpenComponent<MTabItem>(76);
                itemsBuilder.AddComponentParameter(77, "Value", (StringNumber)trip.TripIndex);
                itemsBuilder.AddAttribute(78, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MCard>(79);
                    itemBuilder.AddComponentParameter(80, "Flat", true);
                    itemBuilder.AddAttribute(81, "ChildContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.OpenComponent<MCardText>(82);
                        cardBuilder.AddAttribute(83, "ChildContent", (RenderFragment)(textBuilder => RenderTripRules(textBuilder, trip)));
                        cardBuilder.CloseComponent();
                    }));
                    itemBuilder.CloseComponent();
                }));
                itemsBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Writes two tables for one trip, refund fees and reissue fees, each with a single adult row
    /// labelled with the cabin code. Each matrix is read by rows: row 0 holds time labels, row 1
    /// holds fees and row 2 holds flags. Index i of every row describes the same entry. Rows 1 and
    /// 2 are expected to be at least as long as row 0. Example: row 0 {"before","after"}, row 1
    /// {"50","100"}, row 2 {"true","false"} gives two entries in each column, and the second is
    /// struck through. When a matrix is null, its tbody stays empty and only the headers show.
    /// </summary>
    private void RenderTripRules(RenderTreeBuilder builder, Models.ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute.ModelFlightOrderDetailsFlightTrip trip)
    {
        builder.AddMarkupContent(84, "<span class=\"red--text text--lighten-1 my-1\" style=\"font-size:12px;\">以下信息仅供参考，实际规则和发生费用均以航空公司规定为准</span><br><br>\r\n                                ");
        builder.AddMarkupContent(85, "<b>行李额度：</b>以航司规定为准<br><br>\r\n                                                             ");

        builder.OpenElement(86, "table");
        builder.AddAttribute(87, "style", "width:100%");
        builder.AddMarkupContent(88, "<thead><tr><th colspan=\"3\">退票手续费收费规则</th></tr>\r\n                                                                     <tr><td>乘客</td><td>操作时间</td><td>退票费</td></tr></thead>\r\n                                                                 ");
        builder.OpenElement(89, "tbody");
        if (trip.DtoFlightTrip?.FareExtended?.RefundMatrix != null)
        {
            builder.OpenElement(90, "tr");
            builder.OpenElement(91, "td");
            builder.AddMarkupContent(92, "成人<br>(");
            builder.AddContent(93, trip.DtoFlightTrip?.Extended?.ShowCabinCode);
            builder.AddMarkupContent(94, "舱)");
            builder.CloseElement();
            builder.AddMarkupContent(95, "\r\n                                                                                ");

            builder.OpenElement(96, "td");
            builder.AddAttribute(97, "width", "50%");
            // If DtoFlightTrip is null, the lifted comparison with a null length is false, so the
            // loop body never runs.
            for (int i = 0; i < trip.DtoFlightTrip?.FareExtended.RefundMatrix[0].Length; i++)
            {
                builder.OpenElement(98, "div");
                // The flag is compared after ToLower, so "False" and "FALSE" also strike the
                // entry. Any other value, including "true", leaves the style empty.
                builder.AddAttribute(99, "style", trip.DtoFlightTrip?.FareExtended.RefundMatrix[2][i].ToLower() == "false" ? StruckStyle : "");
                builder.AddContent(100, trip.DtoFlightTrip?.FareExtended.RefundMatrix[0][i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(101, "\r\n                                                                                ");

            builder.OpenElement(102, "td");
            builder.AddAttribute(103, "width", "30%");
            for (int i = 0; i < trip.DtoFlightTrip?.FareExtended.RefundMatrix[0].Length; i++)
            {
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "style", trip.DtoFlightTrip?.FareExtended.RefundMatrix[2][i].ToLower() == "false" ? StruckStyle : "");
                // Row 1 holds the fee shown next to the time label at the same index in row 0,
                // followed by a per-person suffix.
                builder.AddContent(106, trip.DtoFlightTrip?.FareExtended.RefundMatrix[1][i]);
                builder.AddMarkupContent(107, "\r\n                                                                                            ");
                builder.AddMarkupContent(108, "<span> /人</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        // These close the refund table's tbody and then the table itself. The row opened inside
        // the if is already closed there, so the tree stays balanced whether or not a matrix
        // exists.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(109, "\r\n\r\n                                                                ");

        builder.OpenElement(110, "table");
        builder.AddAttribute(111, "style", "width:100%");
        builder.AddMarkupContent(112, "<thead><tr><th colspan=\"3\">改签手续费收费规则</th></tr>\r\n                                                                        <tr><td>乘客</td><td>操作时间</td><td>改期费</td></tr></thead>\r\n                                                                    ");
        builder.OpenElement(113, "tbody");
        if (trip.DtoFlightTrip?.FareExtended?.ReissueMatrix != null)
        {
            builder.OpenElement(114, "tr");
            builder.OpenElement(115, "td");
            builder.AddMarkupContent(116, "成人<br>(");
            builder.AddContent(117, trip.DtoFlightTrip?.Extended?.ShowCabinCode);
            builder.AddMarkupContent(118, "舱)");
            builder.CloseElement();
            builder.AddMarkupContent(119, "\r\n                                                                                ");

            builder.OpenElement(120, "td");
            builder.AddAttribute(121, "width", "50%");
            // The reissue table repeats the refund table's layout exactly, reading ReissueMatrix
            // by the same row convention.
            for (int i = 0; i < trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[0].Length; i++)
            {
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "style", trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[2][i].ToLower() == "false" ? StruckStyle : "");
                builder.AddContent(124, trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[0][i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(125, "\r\n                                                                                ");

            builder.OpenElement(126, "td");
            builder.AddAttribute(127, "width", "30%");
            for (int i = 0; i < trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[0].Length; i++)
            {
                builder.OpenElement(128, "div");
                builder.AddAttribute(129, "style", trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[2][i].ToLower() == "false" ? StruckStyle : "");
                builder.AddContent(130, trip.DtoFlightTrip?.FareExtended?.ReissueMatrix[1][i]);
                builder.AddMarkupContent(131, "\r\n                                                                                            ");
                builder.AddMarkupContent(132, "<span> /人</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private IDisposable? registration;//每个页面 每个实例parent加载 管理> ，这个要释放掉
    /// <summary>
    /// Checking firstRender keeps one registration per instance. Registering on every render would
    /// add another handler each time and overwrite the field, so only the last registration would
    /// ever be disposed.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    /// <summary>
    /// If any route's sheet is open, every sheet is closed and the navigation is cancelled, so a
    /// back-button press dismisses the sheet instead of leaving the page. When no sheet is open,
    /// navigation proceeds. StateHasChanged runs in both cases. The handler does no awaiting, so it
    /// returns an already-completed ValueTask.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        if (flightRoutes.Any(q => q.RuleBottomSheet))
        {
            flightRoutes.ForEach(q => q.RuleBottomSheet = false);
            context.PreventNavigation();
        }
        StateHasChanged();
        return ValueTask.CompletedTask;
    }



    /// <summary>
    /// Removing the registration stops a disposed instance from intercepting later navigations. If
    /// the component was disposed before its first render, registration is still null and nothing
    /// happens.
    /// </summary>
    public void Dispose()
    {
        registration?.Dispose();
    }
}
