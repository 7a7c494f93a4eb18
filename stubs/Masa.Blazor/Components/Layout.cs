// Stand-in for Masa.Blazor (the UI library, not served here): layout components rendered as plain divs.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Masa.Blazor;

/// <summary>The application root: theme class and colours, the content and the popups.</summary>
public class MApp : MContentBase, IDisposable
{
    [Inject] private IServiceProvider Services { get; set; } = default!;
    private MasaBlazor? _masa;

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-application", _masa?.Theme.Dark == true ? "theme--dark" : "theme--light");

    protected override void OnInitialized()
    {
        _masa = Services.GetService<MasaBlazor>();
        if (_masa != null) _masa.OnThemeChange += ThemeChanged;
    }

    private void ThemeChanged() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "div", CssClass);
        if (_masa != null)
        {
            b.OpenElement(10, "style");
            b.AddContent(11, _masa.Theme.ToCss());
            b.CloseElement();
        }
        b.AddContent(12, ChildContent);
        b.OpenComponent<PopupProvider>(13);
        b.CloseComponent();
        b.CloseElement();
    }

    public void Dispose()
    {
        if (_masa != null) _masa.OnThemeChange -= ThemeChanged;
    }
}

/// <summary>The main area; Ref is its element, for scroll containers.</summary>
public class MMain : MBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    public ElementReference Ref { get; private set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // The element gets only the m-main class here, while Masa.Blazor also pads the main area
        // to leave room for the app bars, drawers and footer registered with the application
        // layout.
        OpenRoot(b, "main", "m-main");
        b.AddElementReferenceCapture(10, r => Ref = r);
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MContainer : MBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    public ElementReference Ref { get; private set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "div", "container");
        b.AddElementReferenceCapture(10, r => Ref = r);
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MRow : MContentBase
{
    [Parameter] public StringEnum<AlignTypes>? Align { get; set; }
    [Parameter] public StringEnum<JustifyTypes>? Justify { get; set; }
    [Parameter] public bool Dense { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("row", Css.If(Dense, "row--dense"),
        Align is null ? null : "align-" + Align, Justify is null ? null : "justify-" + Justify);
}

public class MCol : MContentBase
{
    [Parameter] public StringNumber? Cols { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Cols is null ? "col" : "col-" + Cols;
}

public class MSpacer : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "spacer";
}

public class MSheet : MContentBase
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public StringNumber? Elevation { get; set; }
    [Parameter] public StringNumber? Height { get; set; }
    [Parameter] public StringNumber? MaxHeight { get; set; }
    [Parameter] public string? Id { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-sheet", Css.Background(Color).Class, Css.Elevation(Elevation));
    protected override string? CssStyle => Css.Style(Css.Background(Color).Style,
        Height is null ? null : "height:" + Height.ToUnit(), MaxHeight is null ? null : "max-height:" + MaxHeight.ToUnit());

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        if (Id != null) b.AddAttribute(10, "id", Id);
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

/// <summary>A rule; with content, the content sits in the middle of it.</summary>
public class MDivider : MContentBase
{
    [Parameter] public bool Center { get; set; }
    [Parameter] public bool Dark { get; set; }

    protected override string Tag => ChildContent == null ? "hr" : "div";
    protected override string? CssClass => Css.Join("m-divider", Css.If(Center, "m-divider--center"), Css.If(Dark, "theme--dark"));
}

public class MFooter : MContentBase
{
    [Parameter] public bool App { get; set; }
    [Parameter] public string? Color { get; set; }

    protected override string Tag => "footer";
    protected override string? CssClass => Css.Join("m-footer", Css.If(App, "m-footer--app"), Css.Background(Color).Class);
    protected override string? CssStyle => Css.Background(Color).Style;
}

public class MSubheader : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-subheader";
}
