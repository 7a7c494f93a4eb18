// Stand-in for Masa.Blazor (the UI library, not served here): cards.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

public class MCard : MContentBase
{
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public StringNumber? Elevation { get; set; }
    [Parameter] public bool Flat { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public StringNumber? Height { get; set; }
    [Parameter] public StringNumber? Width { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-card m-sheet", Css.If(Flat, "m-card--flat"), Css.If(Outlined, "m-sheet--outlined"),
        Css.Elevation(Elevation), Css.Background(Color).Class);
    protected override string? CssStyle => Css.Style(Css.Background(Color).Style,
        Height is null ? null : "height:" + Height.ToUnit(), Width is null ? null : "width:" + Width.ToUnit());

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        if (OnClick.HasDelegate) b.AddAttribute(10, "onclick", OnClick);
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MCardTitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-card__title";
}

public class MCardSubtitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-card__subtitle";
}

public class MCardText : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-card__text";
}

public class MCardActions : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-card__actions";
}
