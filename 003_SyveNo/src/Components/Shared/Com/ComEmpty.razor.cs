/*
 * Renders an empty-state placeholder: a round, flat card holding a large grey icon, with Title and
 * Description centered under it.
 */
using Masa.Blazor;
using BlazorComponent;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComEmpty : ComponentBase
{
    /// <summary>
    /// Icon defaults to null, and rendering then falls back to mdi-circle-off-outline.
    /// </summary>
    [Parameter]
    public string Icon { get; set; }

    [Parameter]
    public string Title { get; set; } = "";

    [Parameter]
    public string Description { get; set; } = "";

    [Inject]
    private IPopupService _popSvc { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "emptyContainer");
        builder.OpenElement(2, "div");
        // A 100px flex row whose full-width spacer divs on either side of the card push it to the
        // center.
        builder.AddAttribute(3, "style", "height:100px; vertical-align:middle; text-align:center; display:flex;");
        builder.AddMarkupContent(4, "<div style=\"width:100%;\"></div>");
        builder.OpenComponent<MCard>(5);
        builder.AddAttribute(6, "Width", (StringNumber)200);
        // A 100px radius on a 200px-wide card makes it a circle.
        builder.AddAttribute(7, "Style", "margin:auto; border-radius:100px; width:200px;");
        builder.AddAttribute(8, "Elevation", (StringNumber)0);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MIcon>(10);
            card.AddAttribute(11, "Size", (StringNumber)100);
            card.AddAttribute(12, "Color", "grey lighten-1");
            card.AddAttribute(13, "Style", "margin:auto;");
            // ?? replaces only null, so an empty Icon string is passed through and no fallback
            // icon is chosen.
            card.AddAttribute(14, "ChildContent", (RenderFragment)(icon => icon.AddContent(15, Icon ?? "mdi-circle-off-outline")));
            card.CloseComponent();
            card.OpenElement(16, "div");
            card.AddAttribute(17, "style", "margin-top:20px; text-align:center;");
            // Title and Description default to empty strings, so an unset one renders an empty
            // div.
            card.AddContent(18, Title);
            card.CloseElement();
            card.OpenElement(19, "div");
            card.AddAttribute(20, "style", "text-align:center;");
            card.AddContent(21, Description);
            card.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(19, "<div style=\"width:100%;\"></div>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
