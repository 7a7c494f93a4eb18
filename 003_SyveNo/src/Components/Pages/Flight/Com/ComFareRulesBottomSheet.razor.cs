/*
 * Shows a bottom sheet with the refund and reissue fee rules for one selected fare, with one tab
 * per fare basis. A caller fills the shared currentFare model through mShowRules, which opens the
 * sheet and re-renders. BuildRenderTree then draws the toolbar, the tab strip and the tab panels
 * from that model. BuildFareBasisRules and BuildRulesTable fill each panel from the basis's
 * matrices. While the sheet is open, a location-changing handler registered after the first render
 * turns a navigation into closing the sheet.
 */
using BlazorComponent;
using SyveNo.Components.Pages.Flight.Models;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.DM;
using static Shares.Dtos.DM.DtoFlightRouteRet;
using Shares.Enums;
using System.Linq;
using static Masa.Blazor.Colors;

namespace SyveNo.Components.Pages.Flight.Com
{
    /// <summary>
    /// Renders without a .razor template. Every piece of state lives in currentFare, which both the
    /// render code and the navigation handler read and write.
    /// </summary>
    [Authorize]
    public class ComFareRulesBottomSheet : ComponentBase, IDisposable
    {
        #region inject
        [Inject] private NavigationManager _navManager { get; set; }
        [Inject] private IPopupService _popSvc { get; set; }
        #endregion inject

        /// <summary>
        /// Created up front so that BuildRenderTree can read Show and FareBasises before mShowRules
        /// has ever run.
        /// </summary>
        public ModelCurrentFare currentFare {  get; set; }=new ModelCurrentFare();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MBottomSheet>(0);
            // Value and ValueChanged together give two-way binding. Dismissing the sheet from the
            // component itself writes false back into currentFare.Show.
            builder.AddComponentParameter(1, "Value", currentFare.Show);
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => currentFare.Show = value));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenElement(4, "div");
                sheet.AddAttribute(5, "class", "BottomSheetBox");

                sheet.OpenComponent<MToolbar>(6);
                sheet.AddComponentParameter(7, "Dense", true);
                sheet.AddComponentParameter(8, "Elevation", (StringNumber)0);
                sheet.AddAttribute(9, "ChildContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MToolbarTitle>(10);
                    toolbar.AddAttribute(11, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(12, "<b>所选价格退改规则</b>")));
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MSpacer>(13);
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MButton>(14);
                    toolbar.AddComponentParameter(15, "Icon", true);
                    toolbar.AddComponentParameter(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => currentFare.Show = false));
                    toolbar.AddAttribute(17, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenComponent<MIcon>(18);
                        button.AddAttribute(19, "ChildContent", (RenderFragment)(icon => icon.AddContent(20, "mdi-close-circle")));
                        button.CloseComponent();
                    }));
                    toolbar.CloseComponent();
                }));
                sheet.CloseComponent();

                sheet.OpenElement(21, "div");
                sheet.AddAttribute(22, "class", "content flightRulesBox pt-1");

                sheet.OpenComponent<MTabs>(23);
                // Each MTab's Value below and each MTabItem's Value both use the basis FlightRph.
                // Selecting a tab therefore shows the panel with the same key.
                sheet.AddComponentParameter(24, "Value", currentFare.CurrentFareBasisTab);
                sheet.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, value => currentFare.CurrentFareBasisTab = value));
                sheet.AddAttribute(26, "ChildContent", (RenderFragment)(tabs =>
                {
                    foreach (var farebasis in currentFare.FareBasises)
                    {
                        tabs.OpenComponent<MTab>(27);
                        tabs.AddComponentParameter(28, "Value", (StringNumber)farebasis.DtoFareBasis.FlightRph);
                        tabs.AddAttribute(29, "ChildContent", (RenderFragment)(tab => tab.AddContent(30, farebasis.TabTitle)));
                        tabs.CloseComponent();
                    }
                }));
                sheet.CloseComponent();

                sheet.OpenComponent<MTabsItems>(31);
                // Only Value is passed here, so the panels follow the tab strip and never change
                // the selected tab themselves.
                sheet.AddComponentParameter(32, "Value", currentFare.CurrentFareBasisTab);
                sheet.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                {
                    foreach (var farebasis in currentFare.FareBasises)
                    {
                        items.OpenComponent<MTabItem>(34);
                        items.AddComponentParameter(35, "Value", (StringNumber)farebasis.DtoFareBasis.FlightRph);
                        items.AddAttribute(36, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MCard>(37);
                            item.AddComponentParameter(38, "Flat", true);
                            item.AddAttribute(39, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MCardText>(40);
                                // The rule content is built in its own method so that its sequence
                                // numbers restart at 0 inside this fragment.
                                card.AddAttribute(41, "ChildContent", (RenderFragment)(text => BuildFareBasisRules(text, farebasis)));
                                card.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        items.CloseComponent();
                    }
                }));
                sheet.CloseComponent();

                sheet.CloseElement();
                sheet.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one panel: a disclaimer, the free baggage allowance, then the refund table and
        /// the reissue table.
        /// </summary>
        private void BuildFareBasisRules(RenderTreeBuilder builder, ModelCurrentFare.ModelFareBasis farebasis)
        {
            builder.AddMarkupContent(0, "<span class=\"red--text text--lighten-1 my-1\" style=\"font-size:12px;\">以下信息仅供参考，实际规则和发生费用均以航空公司规定为准</span><br><br>");
            builder.AddMarkupContent(1, "<b>行李额度：</b> ");
            builder.AddContent(2, farebasis.DtoFareBasis.BaggageAllowance.AllowanceFree);
            builder.AddMarkupContent(3, "<br>");

            // Both BuildRulesTable calls use the same sequence numbers (0 to 21). Wrapping each
            // call in its own region keeps the two tables apart during diffing.
            builder.OpenRegion(4);
            BuildRulesTable(builder, farebasis, farebasis.DtoFareBasis.RefundMatrix, "退票手续费收费规则", "退票费", "部分使用不可退票");
            builder.CloseRegion();

            builder.OpenRegion(5);
            BuildRulesTable(builder, farebasis, farebasis.DtoFareBasis.ReissueMatrix, "改签手续费收费规则", "改期费", "部分使用不可改期");
            builder.CloseRegion();
        }

        /// <summary>
        /// The matrix is read as parallel rows. Row 0 holds the operation-time labels and row 1 the
        /// fee for each label. Row 2 holds a flag per column. The loops run to matrix[0].Length, so
        /// rows 1 and 2 need at least that many entries.
        /// </summary>
        private void BuildRulesTable(RenderTreeBuilder builder, ModelCurrentFare.ModelFareBasis farebasis, IList<string[]> matrix, string title, string feeHeader, string partialUseText)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "style", "width:100%");
            builder.AddMarkupContent(2, $"<thead><tr><th colspan=\"3\">{title}</th></tr><tr><td>乘客</td><td>操作时间</td><td>{feeHeader}</td></tr></thead>");
            builder.OpenElement(3, "tbody");
            if (matrix != null)
            {
                builder.OpenElement(4, "tr");

                builder.OpenElement(5, "td");
                builder.AddMarkupContent(6, "成人<br>(");
                builder.AddContent(7, farebasis.DtoFareBasis.CabinCode);
                builder.AddMarkupContent(8, "舱)");
                builder.CloseElement();

                builder.OpenElement(9, "td");
                builder.AddAttribute(10, "width", "50%");
                // One div per column of row 0, so each label lines up with the fee at the same
                // index in the next cell.
                for (int i = 0; i < matrix[0].Length; i++)
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "style", RuleStyle(matrix, i));
                    builder.AddContent(13, matrix[0][i]);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(14, "td");
                builder.AddAttribute(15, "width", "30%");
                for (int i = 0; i < matrix[0].Length; i++)
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "style", RuleStyle(matrix, i));
                    builder.AddContent(18, matrix[1][i]);
                    // Every fee is suffixed with the per-person marker.
                    builder.AddMarkupContent(19, " <span> /人</span>");
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            else if (currentFare.DtoFare.FareType == EnumFareType.组合 && string.IsNullOrWhiteSpace(farebasis.DtoFareBasis.Code))
            {
                // Reached only when matrix is null, the fare type is EnumFareType.组合 and this
                // basis has a blank Code. The caller-supplied partial-use text is shown instead of
                // a table.
                builder.AddMarkupContent(20, $"<tr><td colspan=\"3\">{partialUseText}</td></tr>");
            }
            else
            {
                // Fallback row for a null matrix on any other fare or basis.
                builder.AddMarkupContent(21, "<tr><td colspan=\"3\">以航空公司规定为准</td></tr>");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Strikes through a column whose row-2 flag is "false", compared case-insensitively. For
        /// example, matrix[2][1] = "False" gives a grey, struck-through label and fee at index 1.
        /// Any other value gives no style.
        /// </summary>
        private static string RuleStyle(IList<string[]> matrix, int index)
            => matrix[2][index].ToLower() == "false" ? "text-decoration:line-through;color:#999" : "";

        /// <summary>
        /// Entry point for the parent component. It replaces the previous contents of currentFare,
        /// so earlier tabs never linger.
        /// </summary>
        public void mShowRules(DtoFlightRouteFare fare, IList<DtoFlight> flightTrips)
        {
            currentFare.Show = true;
            currentFare.DtoFare = fare;
            currentFare.FareBasises.Clear();
            foreach (var basis in fare.FareBasises)
            {
                ModelCurrentFare.ModelFareBasis fareBasis = new();
                fareBasis.DtoFareBasis = basis;
                // Matches a flight by Id against the basis FlightRph. If flightTrips is null or
                // nothing matches, curFlight is null and the tab title becomes just " - ".
                var curFlight = flightTrips?.Where(q => q.Id == basis.FlightRph).FirstOrDefault();
                fareBasis.TabTitle = curFlight?.DepartureCityName + " - " + curFlight?.ArrivalCityName;
                currentFare.FareBasises.Add(fareBasis);
            }
            // Preselects the first basis's tab. The key is "" when there are no bases, and then no
            // tab is selected.
            currentFare.CurrentFareBasisTab = currentFare.DtoFare?.FareBasises?.FirstOrDefault()?.FlightRph ?? "";
            // Needed because this is called from outside the component's own event handling, so no
            // re-render would happen on its own.
            StateHasChanged();
        }

        IDisposable registration;
        protected override void OnAfterRender(bool firstRender)
        {
            // Registers only once. The returned handle is kept so that Dispose can unregister it.
            if (firstRender)
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            // If the sheet is open, the navigation is cancelled and the sheet closes instead, so a
            // back action only dismisses it. If the sheet is closed, navigation goes ahead
            // unchanged.
            if (currentFare.Show)
            {
                currentFare.Show = false;
                context.PreventNavigation();
                StateHasChanged();
            }
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Hides the sheet and releases the location-changing handler. The ?. covers disposal
        /// before any first render, when no handler was registered.
        /// </summary>
        public void Dispose()
        {
            currentFare.Show = false;
            registration?.Dispose();
        }
    }
}
