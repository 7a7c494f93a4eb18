/*
 * Renders an order state as one strong element whose text is the enum member name and whose CSS
 * classes set the style. BuildRenderTree checks three specific states in turn, each writing its
 * own element and returning, and falls back to grey for any other value.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shares.Enums;

namespace SyveNo.Components.Shared.Order
{
    [Authorize]
    public class TxtOrderState : ComponentBase
    {
        [Parameter] public EnumOrderState orderState { get; set; }

        [Inject] IPopupService _popSvc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (orderState == EnumOrderState.已取消)
            {
                // Each branch has its own sequence numbers, so when the state changes between
                // renders, Blazor's diff sees a different element and replaces it instead of
                // patching it.
                builder.OpenElement(0, "strong");
                builder.AddAttribute(1, "class", "text-decoration-line-through grey--text lighten-2");
                builder.AddContent(2, orderState.ToString());
                builder.CloseElement();
                return;
            }

            if (orderState == EnumOrderState.已出票)
            {
                builder.OpenElement(3, "strong");
                builder.AddAttribute(4, "class", "green--text");
                builder.AddContent(5, orderState.ToString());
                builder.CloseElement();
                return;
            }

            if (orderState == EnumOrderState.出票中)
            {
                builder.OpenElement(6, "strong");
                builder.AddAttribute(7, "class", "orange--text");
                builder.AddContent(8, orderState.ToString());
                builder.CloseElement();
                return;
            }

            // Any value not matched above lands here, including one outside the named members, for
            // which ToString gives the number.
            builder.OpenElement(9, "strong");
            builder.AddAttribute(10, "class", " grey--text");
            builder.AddContent(11, orderState.ToString());
            builder.CloseElement();
        }
    }
}
