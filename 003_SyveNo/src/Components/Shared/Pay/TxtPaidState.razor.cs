/*
 * Shows a payment state as text: EnumPaidState.已支付 gets a muted grey div, and every other value
 * gets a red strong element, both labelled with the enum member name through ToString.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shares.Enums;

namespace SyveNo.Components.Shared.Pay
{
    [Authorize]
    public class TxtPaidState : ComponentBase
    {
        [Parameter] public EnumPaidState paidState { get; set; }

        [Inject] IPopupService _popSvc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (paidState == EnumPaidState.已支付)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "grey--text lighten-2");
                builder.AddContent(2, paidState.ToString());
                builder.CloseElement();
                return;
            }

            // Reached for any value other than 已支付, so members later added to EnumPaidState also
            // render in red.
            builder.OpenElement(3, "strong");
            builder.AddAttribute(4, "class", "red--text lighten-2");
            builder.AddContent(5, paidState.ToString());
            builder.CloseElement();
        }
    }
}
