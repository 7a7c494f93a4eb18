/*
 * Renders a clickable row with a round check icon followed by caller content, toggling a bool on
 * each click and reporting it through valueChanged for two-way binding. The icon and text colour
 * are chosen from value alone on each render.
 */
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
namespace SyveNo.Components.Shared.Form
{
    [Authorize]

    public class SCheck : ComponentBase
    {
        [Inject] private IPopupService _popSvc { get; set; }
        [Parameter] public bool value { get; set; }
        [Parameter] public EventCallback<bool> valueChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string Class { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The whole row, icon and content together, is the click target.
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mClick));
            builder.AddAttribute(2, "class", Class);
            builder.AddAttribute(3, "style", "align-items:center;");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "display:flex;");
            // Unchecked shows a grey outline circle and checked shows a primary check circle; both
            // are small with the same right margin, so the content does not shift.
            if (!value)
            {
                builder.OpenComponent<MIcon>(6);
                builder.AddComponentParameter(7, "Color", "gray");
                builder.AddComponentParameter(8, "Small", true);
                builder.AddComponentParameter(9, "Class", "mr-4");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(icon => icon.AddContent(11, "mdi-checkbox-blank-circle-outline")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MIcon>(12);
                builder.AddComponentParameter(13, "Color", "primary");
                builder.AddComponentParameter(14, "Small", true);
                builder.AddComponentParameter(15, "Class", "mr-4");
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(icon => icon.AddContent(17, "mdi-check-circle")));
                builder.CloseComponent();
            }
            builder.OpenElement(18, "div");
            // Text is darker when checked (#666) and lighter when unchecked (#999).
            builder.AddAttribute(19, "style", "width:100%;color:" + (value ? "#666" : "#999"));
            builder.AddContent(20, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Flips the local value first, so the icon updates on the rerender that follows the click
        /// even before the parent responds; the returned task is not awaited, so the method returns
        /// before the parent's handler finishes.
        /// </summary>
        private void mClick()
        {
            value = !value;
            valueChanged.InvokeAsync(value);

        }

    }
}
