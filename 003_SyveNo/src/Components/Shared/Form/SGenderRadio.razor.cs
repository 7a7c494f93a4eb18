/*
 * Renders a gender field as a labelled row with two icon buttons, male and female, with the
 * selected one coloured and the other grey. A click goes through mClick, which stores the value
 * and notifies the parent through valueChanged, so value supports two-way binding. Because value
 * is nullable, neither button is highlighted until a choice is made. After the buttons, the
 * current value is also written out as text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Masa.Blazor;

using Shares.Enums;

namespace SyveNo.Components.Shared.Form
{
    [Authorize]
    public class SGenderRadio : ComponentBase
    {
        [Parameter]
        public bool required { get; set; } = false;
        [Parameter]
        public string label { get; set; } = "";
        [Parameter]
        public string labelWidth { get; set; } = "";

        [Parameter]
        public EnumGenderType? value { get; set; }
        [Parameter]
        public EventCallback<EnumGenderType?> valueChanged { get; set; }


        /// <summary>
        /// Assigning value before invoking the callback means the re-render that the EventCallback
        /// triggers on this component already shows the new colour, even if the parent does not
        /// pass the value back.
        /// </summary>
        private async Task mClick(EnumGenderType v)
        {
            this.value = v;
            await this.valueChanged.InvokeAsync(this.value);
        }

        [Inject] IPopupService _popSvc { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "SFormRow bb-1");

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "mr-5");
            // Unlike SFormRow, this sets a fixed width and leaves out the star entirely when the
            // field is not required, so the labels of optional rows get no padding.
            builder.AddAttribute(4, "style", labelWidth != null ? "width:" + labelWidth : "");
            if (required)
            {
                builder.AddMarkupContent(5, "<span class=\"price mr-1\">*</span>");
            }
            builder.AddContent(6, label);
            builder.AddMarkupContent(7, " :\r\n    ");
            builder.CloseElement();

            builder.AddMarkupContent(8, "\r\n   ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "text");

            builder.OpenComponent<MButton>(11);
            builder.AddComponentParameter(12, "Icon", true);
            // For example, when value is 男 this button is #003a8f and the female button is #999.
            // Any other value, including null, leaves this button grey.
            builder.AddComponentParameter(13, "Color", value == EnumGenderType.男 ? "#003a8f" : "#999");
            builder.AddComponentParameter(14, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => mClick(EnumGenderType.男)));
            builder.AddComponentParameter(15, "Class", "mx-5");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MIcon>(17);
                button.AddAttribute(18, "ChildContent", (RenderFragment)(icon => icon.AddContent(19, "mdi-gender-male")));
                button.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(20, "\r\n\r\n        ");

            builder.OpenComponent<MButton>(21);
            builder.AddComponentParameter(22, "Icon", true);
            // The female button is highlighted in red, and only when value is 女.
            builder.AddComponentParameter(23, "Color", value == EnumGenderType.女 ? "red" : "#999");
            builder.AddComponentParameter(24, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => mClick(EnumGenderType.女)));
            builder.AddComponentParameter(25, "Class", "mx-5");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MIcon>(27);
                button.AddAttribute(28, "ChildContent", (RenderFragment)(icon => icon.AddContent(29, "mdi-gender-female")));
                button.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(30, "\r\n\r\n    ");
            // Writes the enum member's name as text, and a null value shows nothing.
            builder.AddContent(31, value);

            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
