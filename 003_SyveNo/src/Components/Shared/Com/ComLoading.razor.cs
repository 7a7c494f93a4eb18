/*
 * Shows an indeterminate circular spinner centered in its parent.
 */
using Masa.Blazor;
using BlazorComponent;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComLoading : ComponentBase
{
    [Inject]
    private IPopupService _popSvc { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // height:100% plus flex centering puts the spinner in the middle of the parent, which
        // needs its own height for vertical centering to take effect.
        builder.AddAttribute(1, "style", "height:100%;  text-align:center; display:flex; align-items:center; justify-content:center;");
        builder.OpenComponent<MProgressCircular>(2);
        builder.AddAttribute(3, "Size", (StringNumber)80);
        builder.AddAttribute(4, "Width", (StringNumber)5);
        // Indeterminate makes it spin continuously with no progress value.
        builder.AddAttribute(5, "Indeterminate", true);
        builder.AddAttribute(6, "Color", "primary");
        builder.CloseComponent();
        builder.CloseElement();
    }
}
