/*
 * Renders a small eye icon that toggles a bool on click and reports it through ValueChanged, so a
 * parent can two-way bind Value.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComEye : ComponentBase
{
    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    [Inject]
    private IPopupService _popSvc { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MIcon>(0);
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
        builder.AddAttribute(2, "Small", true);
        // Open eye for true, crossed-out eye for false.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(icon => icon.AddContent(4, Value ? "mdi-eye-outline" : "mdi-eye-off-outline")));
        builder.CloseComponent();
    }

    private void Click()
    {
        // The local Value flips first so the icon redraws even if the parent does not bind it
        // back; the callback is not awaited.
        Value = !Value;
        ValueChanged.InvokeAsync(Value);
    }
}
