/*
 * Renders a labelled form row whose tap target opens a mobile date picker and shows the chosen
 * date or a placeholder. Two fields carry the date: value is the bound, possibly null selection
 * shown in the row, and defaultValue is the non-null date handed to the picker. OnParametersSet
 * copies value into defaultValue whenever the parent supplies one. When the picker reports a
 * choice, mChange updates both fields before raising valueChanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Masa.Blazor;
using Masa.Blazor.Presets;

namespace SyveNo.Components.Shared.Form
{
    [Authorize]


    public class SDatePicker : ComponentBase
    {
        [Inject] private IPopupService _popSvc { get; set; }

        [Parameter] public string label { get; set; } = "";
        [Parameter] public string labelWidth { get; set; } = "";
        [Parameter] public string placeholder { get; set; } = "请选择日期";
        [Parameter] public bool required { get; set; } = false;

        [Parameter] public DateOnly? value { get; set; } 
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public DateOnly? min { get; set; }
        [Parameter] public DateOnly? max { get; set; }
        [Parameter] public bool disabled { get; set; }
        [Parameter] public EventCallback<DateOnly?> valueChanged { get; set; }

        /// <summary>
        /// The non-null date the picker opens on; without a value or an explicit parameter it stays
        /// at DateOnly's default, the earliest representable date.
        /// </summary>
        [Parameter] public DateOnly defaultValue { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "SFormRow bb-1");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "mr-5");
            builder.AddAttribute(4, "style", labelWidth != null ? "width:" + labelWidth : "");
            if (required)
            {
                builder.AddMarkupContent(5, "<span class=\"price mr-1\">*</span>");
            }
            builder.AddContent(6, label);
            builder.AddMarkupContent(7, " :\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "box");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "touchBox");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "touch");
            builder.OpenComponent<PMobileDatePicker>(15);
            builder.AddComponentParameter(16, "Value", defaultValue);
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<DateOnly>(this, (DateOnly e) => { mChange(e); }));
            // When min or max is not given, the range defaults to five years before and two years
            // after the current local date, computed again on every render.
            builder.AddComponentParameter(18, "Min", min ?? DateOnly.FromDateTime(DateTime.Now.AddYears(-5)));
            builder.AddComponentParameter(19, "Max", max ?? DateOnly.FromDateTime(DateTime.Now.AddYears(2)));
            builder.AddAttribute(20, "ActivatorContent", (RenderFragment<BlazorComponent.ActivatorProps>)(activator => activatorBuilder =>
            {
                activatorBuilder.OpenElement(21, "div");
                // Spreading activator.Attrs onto this div makes it the element that opens the
                // picker.
                activatorBuilder.AddMultipleAttributes(22, activator.Attrs);
                activatorBuilder.AddAttribute(23, "class", !value.HasValue ? "placeholder" : "");
                if (value.HasValue)
                {
                    // Formats as a four-digit year, two-digit month and two-digit day, joined by
                    // the literal characters in the pattern.
                    activatorBuilder.AddContent(24, value.Value.ToString("yyyy年MM月dd日"));
                }
                else
                {
                    activatorBuilder.AddContent(25, placeholder);
                }
                activatorBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n            ");
            builder.OpenComponent<MIcon>(27);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(icon => icon.AddContent(29, "mdi-chevron-right")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n        ");
            builder.AddContent(31, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Keeps the picker's starting date in line with the bound value; a null value leaves
        /// defaultValue as it was, so the picker reopens on the last date it held.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (value.HasValue)
            {
                defaultValue = value.Value;
            }
        }
        /// <summary>
        /// Stores the picked date in both fields and raises valueChanged without awaiting it; the
        /// picker's callback always supplies a date, so the null case is not reached from there.
        /// </summary>
        private void mChange(DateOnly? d)
        {
            if (d.HasValue)
            {
                defaultValue = d.Value;
            }
            value = d;
            valueChanged.InvokeAsync(value);
        }





    }
}
