/*
 * Lays out one list row as a div containing, in order, an optional icon, an optional fixed-width
 * label, the main content and a suffix slot.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared.SList;

[Authorize]
public class SListItem : ComponentBase
{
    [Parameter] public string Label { get; set; }

    /// <summary>
    /// Built from LabelWidth on each read; the default "100px" yields
    /// "font-weight:500;width:100px;display:block;". The width is inserted unchanged, so it must be
    /// a valid CSS length.
    /// </summary>
    public string LabelStyle => $"font-weight:500;width:{LabelWidth};display:block;";

    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter] public RenderFragment IconTemplate { get; set; }
    [Parameter] public RenderFragment SuffixTemplate { get; set; }
    [Inject] private IPopupService _popSvc { get; set; }
    [Parameter] public bool HasLabel { get; set; } = true;
    [Parameter] public string LabelWidth { get; set; } = "100px";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "SListItem bb-1");
        builder.AddContent(2, IconTemplate);
        // Sequences 3–6 stay reserved for the label even when it is skipped. This keeps the
        // content and suffix on the same numbers whether or not a label is shown.
        if (HasLabel)
        {
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "style", LabelStyle);
            builder.AddAttribute(5, "class", "mr-5");
            builder.AddContent(6, Label);
            builder.CloseElement();
        }
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "SListItemContent");
        builder.AddContent(9, ChildContent);
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddContent(11, SuffixTemplate);
        builder.CloseElement();
        builder.CloseElement();
    }
}
