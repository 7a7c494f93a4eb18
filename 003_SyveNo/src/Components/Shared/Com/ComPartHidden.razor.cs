/*
 * Shows Content unchanged when Eye is true and otherwise renders the result of
 * StringHelper.Masking(Content) in its place.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Common;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComPartHidden : ComponentBase
{
    [Parameter] public bool Eye { get; set; } = false;

    [Parameter] public string Content { get; set; } = "";

    [Inject] private IPopupService _popSvc { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Both parameters are read on every render, so toggling Eye from the parent switches the
        // text at once.
        builder.AddContent(0, Eye ? Content : StringHelper.Masking(Content));
    }
}
