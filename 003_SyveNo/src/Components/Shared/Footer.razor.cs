using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared;

/// <summary>
/// Room at the end of a page, so its last content is not hidden behind the bottom bar.
/// </summary>
[Authorize]
public class Footer : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "footer");
        builder.AddAttribute(2, "style", "height:72px;");
        builder.CloseElement();
    }
}
