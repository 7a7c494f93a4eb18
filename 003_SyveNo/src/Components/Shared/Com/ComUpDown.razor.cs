/*
 * Renders a small icon button whose chevron points up when Show is true and down when it is false.
 * A click flips Show and reports the new value through ShowChanged, so a parent can bind it
 * two-way.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared.Com;

/// <summary>
/// An arrow that opens and closes a detail part: Show tells whether it is open.
/// </summary>
[Authorize]
public class ComUpDown : ComponentBase
{
    [Parameter]
    public bool Show { get; set; }

    [Parameter]
    public EventCallback<bool> ShowChanged { get; set; }

    /// <summary>
    /// Show is flipped before ShowChanged is invoked, so the parent receives the new state; when no
    /// callback is set, the invoke does nothing.
    /// </summary>
    private async Task mToggle()
    {
        Show = !Show;
        await ShowChanged.InvokeAsync(Show);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MButton>(0);
        builder.AddAttribute(1, "Icon", true);
        builder.AddAttribute(2, "Small", true);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, mToggle));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(button =>
        {
            button.OpenComponent<MIcon>(5);
            button.AddAttribute(6, "ChildContent", (RenderFragment)(icon => icon.AddContent(7, Show ? "mdi-chevron-up" : "mdi-chevron-down")));
            button.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
