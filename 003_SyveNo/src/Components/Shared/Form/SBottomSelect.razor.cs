/*
 * Renders a labelled form row that shows the current selection and, when tapped, opens a bottom
 * sheet listing the options so one can be picked. BuildRenderTree draws both the row and the
 * sheet. The private bottomSheet flag alone decides whether the sheet is shown: the row's click
 * sets it, the sheet's own ValueChanged writes to it, and option picks, navigation attempts and
 * disposal clear it. Picking an option goes through mClickOption, which stores the value locally
 * and raises valueChanged for two-way binding. After the first render a location-changing handler
 * is registered, so a navigation while the sheet is open closes the sheet instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System;
using SyveNo.State;



namespace SyveNo.Components.Shared.Form
{
    [Authorize]

    public class SBottomSelect<T> : ComponentBase, IDisposable
    {
        [Inject] private NavigationManager _navManager { get; set; }
        [Inject] private FlightStateContainer flightState { get; set; }
        /// <summary>
        /// Nullable; only an explicit true adds the dense class, so null behaves like false.
        /// </summary>
        [Parameter] public bool? dense { get; set; } = false;
        [Parameter] public string label { get; set; } = "";
        [Parameter] public string labelWidth { get; set; } = "";
        [Parameter] public string placeholder { get; set; } = "";
        [Inject] private Masa.Blazor.IPopupService _popSvc { get; set; }
        [Parameter] public bool required { get; set; }

        /// <summary>
        /// Matched against value through T's Equals, both for the row's display text and for the
        /// check marks in the sheet; null skips the lookup and renders an empty list.
        /// </summary>
        [Parameter] public List<Models.ModelSelectOption<T>> options { get; set; } = new List<Models.ModelSelectOption<T>>();
        [Parameter] public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// True while the bottom sheet is open; it is passed as the sheet's Value, so each change
        /// only shows after a rerender.
        /// </summary>
        bool bottomSheet = false;
        [Parameter] public required T value { get; set; }
        [Parameter] public EventCallback<T> valueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "SFormRow  bb-1 " + (dense == true ? "dense" : ""));
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "mr-2");
            builder.AddAttribute(4, "style", labelWidth != null ? "min-width:" + labelWidth : "");
            if (required)
            {
                builder.AddMarkupContent(5, "<span class=\"star price mr-1\">*</span>");
            }
            else
            {
                // The star is still emitted but hidden, so it keeps its width and the labels of
                // required and optional rows line up.
                builder.AddMarkupContent(6, "<span class=\"star price mr-1\" style=\"visibility:hidden;\">*</span>");
            }
            builder.AddContent(7, label);
            builder.AddMarkupContent(8, " :\r\n  ");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n  ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "box");
            builder.AddAttribute(12, "style", "text-align: left;");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "touchBox");
            // Tapping anywhere in the row opens the sheet; the callback targets this component, so
            // it rerenders afterwards.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bottomSheet = true; }));
            // For a value type T the null test is always true, so with T of int a value of 0 shows
            // as a selection, not the placeholder; only null or a value whose ToString is blank
            // shows the placeholder.
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "touch");
                var selected = options?.Find(q => q.Value != null && q.Value.Equals(value));
                // Shows the Title of the first option whose Value equals value; with no match the
                // raw value itself is shown, e.g. 7 when the options hold only 1 and 2.
                builder.AddContent(18, selected != null ? selected.Title : (object)value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "touch placeholder");
                builder.AddContent(21, placeholder);
                builder.CloseElement();
            }
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "width:30px;");
            builder.OpenComponent<Masa.Blazor.MIcon>(24);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(icon => icon.AddContent(26, "mdi-chevron-right")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n    ");
            builder.AddContent(28, ChildContent);
            builder.AddMarkupContent(29, "\r\n        ");
            builder.OpenComponent<Masa.Blazor.MBottomSheet>(30);
            // Value and ValueChanged together make the open state two-way: closing the sheet from
            // inside writes false back into bottomSheet.
            builder.AddComponentParameter(31, "Value", bottomSheet);
            builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool v) => { bottomSheet = v; }));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenElement(34, "div");
                sheet.AddAttribute(35, "class", "BottomSheetBox");
                sheet.OpenComponent<Masa.Blazor.MToolbar>(36);
                sheet.AddComponentParameter(37, "Dense", true);
                sheet.AddComponentParameter(38, "Elevation", (BlazorComponent.StringNumber)0);
                sheet.AddAttribute(39, "ChildContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<Masa.Blazor.MToolbarTitle>(40);
                    toolbar.AddAttribute(41, "ChildContent", (RenderFragment)(title => title.AddContent(42, label)));
                    toolbar.CloseComponent();
                }));
                sheet.CloseComponent();
                sheet.AddMarkupContent(43, "\r\n                    ");
                sheet.OpenElement(44, "div");
                sheet.AddAttribute(45, "class", "content");
                if (options != null)
                {
                    // Each iteration reuses the same sequence numbers, which Blazor expects inside
                    // loops; rows are matched by position because no key is set.
                    foreach (var option in options)
                    {
                        bool isSelected = value != null && value.Equals(option.Value);
                        sheet.OpenElement(46, "div");
                        sheet.AddAttribute(47, "class", "SFormBottomSelectOption");
                        // The lambda captures this iteration's option, so each row reports its own
                        // Value.
                        sheet.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mClickOption(option.Value)));
                        // Options with a blank Icon get no leading icon; otherwise the icon turns
                        // primary when the option is selected.
                        if (!string.IsNullOrWhiteSpace(option.Icon))
                        {
                            sheet.OpenComponent<Masa.Blazor.MIcon>(49);
                            sheet.AddComponentParameter(50, "Class", "mr-2");
                            sheet.AddComponentParameter(51, "Color", isSelected ? "primary" : "");
                            sheet.AddAttribute(52, "ChildContent", (RenderFragment)(icon => icon.AddContent(53, option.Icon)));
                            sheet.CloseComponent();
                        }
                        sheet.OpenElement(54, "div");
                        sheet.AddAttribute(55, "class", "key");
                        sheet.AddContent(56, option.Title);
                        sheet.AddContent(57, " \u00A0");
                        sheet.OpenElement(58, "span");
                        sheet.AddAttribute(59, "class", "ml-3 grey--text text--lighten-2");
                        sheet.AddContent(60, option.SubTitle);
                        sheet.CloseElement();
                        sheet.CloseElement();
                        if (isSelected)
                        {
                            sheet.OpenComponent<Masa.Blazor.MIcon>(61);
                            sheet.AddComponentParameter(62, "Color", "primary");
                            sheet.AddAttribute(63, "ChildContent", (RenderFragment)(icon => icon.AddContent(64, "mdi-check-circle")));
                            sheet.CloseComponent();
                        }
                        else
                        {
                            sheet.OpenComponent<Masa.Blazor.MIcon>(65);
                            sheet.AddComponentParameter(66, "Color", "grey lighten-1");
                            sheet.AddAttribute(67, "ChildContent", (RenderFragment)(icon => icon.AddContent(68, "mdi-circle-outline")));
                            sheet.CloseComponent();
                        }
                        sheet.CloseElement();
                    }
                }
                sheet.CloseElement();
                sheet.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sets value and closes the sheet before awaiting valueChanged; the parent's handler
        /// receives the same value, and the local copy holds until the parent next supplies
        /// parameters.
        /// </summary>
        private async Task mClickOption(T v)
        {
            value = v;
            bottomSheet = false;
            await valueChanged.InvokeAsync(value);
        }

        private IDisposable registration;
        /// <summary>
        /// The navigation handler is registered once, after the first render; the returned
        /// registration is kept so Dispose can remove it.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }

        /// <summary>
        /// While the sheet is open, any navigation such as a browser back is cancelled and only
        /// closes the sheet; StateHasChanged is needed because this is not a component event
        /// callback. With the sheet closed, navigation proceeds untouched.
        /// </summary>
        ValueTask OnLocationChanging(LocationChangingContext context)
        {
            if (bottomSheet)
            {
                bottomSheet = false;
                context.PreventNavigation();
                StateHasChanged();
            }
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Clears the sheet flag and removes the navigation handler; registration is still null if
        /// disposal comes before the first render, which the null-conditional covers.
        /// </summary>
        public void Dispose()
        {
            bottomSheet = false;
            flightState.OnChange -= StateHasChanged;
            registration?.Dispose();
        }
    }
}
