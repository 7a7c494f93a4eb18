/*
 * Shows a prominent text-style alert, using the text of ChildContent when one is given and a fixed
 * default message otherwise.
 */
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared;

[Authorize]
public class NotFound : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Inject] private IPopupService _popSvc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MAlert>(0);
        builder.AddAttribute(1, "Icon", (StringBoolean)"mdi-shield-lock-outline");
        builder.AddAttribute(2, "Prominent", true);
        builder.AddAttribute(3, "Text", true);
        builder.AddAttribute(4, "Type", AlertTypes.None);
        builder.AddAttribute(5, "Class", "mt-16");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, ChildContent == null ? "未查询到相关记录" : ChildContent.GetTextContent())));
        builder.CloseComponent();
    }
}
