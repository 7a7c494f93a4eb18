// Stand-in for Masa.Blazor (the UI library, not served here): toolbars, app bars and the bottom navigation.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

public class MToolbar : MContentBase
{
    [Parameter] public bool App { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Light { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public StringNumber? Elevation { get; set; }
    [Parameter] public StringNumber? MaxHeight { get; set; }

    protected virtual string Kind => "m-toolbar";
    protected override string Tag => "header";
    protected override string? CssClass => Css.Join(Kind, Css.If(App, Kind + "--app"), Css.If(Dense, "m-toolbar--dense"),
        Css.If(Dark, "theme--dark"), Css.If(Light, "theme--light"), Css.Background(Color).Class, Css.Elevation(Elevation));
    protected override string? CssStyle => Css.Style(Css.Background(Color).Style, MaxHeight is null ? null : "max-height:" + MaxHeight.ToUnit());
}

public class MAppBar : MToolbar
{
    [Parameter] public bool Absolute { get; set; }
    [Parameter] public bool Prominent { get; set; }
    /// <summary>
    /// ShrinkOnScroll and ScrollTarget do nothing in this stub, whereas Masa.Blazor shrinks the bar
    /// while its target scrolls.
    /// </summary>
    [Parameter] public bool ShrinkOnScroll { get; set; }
    [Parameter] public string? ScrollTarget { get; set; }
    [Parameter] public string? Src { get; set; }
    [Parameter] public RenderFragment? ExtensionContent { get; set; }
    [Parameter] public RenderFragment<Dictionary<string, object>>? ImgContent { get; set; }

    protected override string Kind => "m-app-bar";
    protected override string? CssClass => Css.Join(base.CssClass, "m-toolbar", Css.If(Absolute, "m-app-bar--absolute"), Css.If(Prominent, "m-toolbar--prominent"));

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        if (ImgContent != null)
        {
            var attrs = new Dictionary<string, object> { ["class"] = "m-app-bar__image" };
            if (Src != null) attrs["src"] = Src;
            b.AddContent(10, ImgContent(attrs));
        }
        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "m-toolbar__content");
        b.AddContent(13, ChildContent);
        b.CloseElement();
        if (ExtensionContent != null)
        {
            b.OpenElement(14, "div");
            b.AddAttribute(15, "class", "m-toolbar__extension");
            b.AddContent(16, ExtensionContent);
            b.CloseElement();
        }
        b.CloseElement();
    }
}

public class MAppBarNavIcon : MContentBase
{
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override string Tag => "button";
    protected override string? CssClass => "m-btn m-btn--icon m-app-bar__nav-icon";

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "button", CssClass);
        b.AddAttribute(10, "type", "button");
        b.AddAttribute(11, "onclick", OnClick);
        if (ChildContent != null) b.AddContent(12, ChildContent);
        else b.AddMarkupContent(13, "<i class=\"m-icon mdi mdi-menu\"></i>");
        b.CloseElement();
    }
}

public class MAppBarTitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-toolbar__title";
}

public class MToolbarTitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-toolbar__title";
}

public class MToolbarItems : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-toolbar__items";
}

public class MBottomNavigation : MContentBase
{
    [Parameter] public bool App { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Grow { get; set; }
    /// <summary>
    /// HideOnScroll is ignored in this stub, whereas Masa.Blazor hides the bar on scrolling.
    /// </summary>
    [Parameter] public bool HideOnScroll { get; set; }
    [Parameter] public StringNumber? Height { get; set; }
    [Parameter] public StringNumber? Value { get; set; }

    protected override string Tag => "nav";
    // Color is the active button's colour (MButton reads it), not the bar's background.
    protected override string? CssClass => Css.Join("m-bottom-navigation", Css.If(App, "m-bottom-navigation--app"),
        Css.If(Grow, "m-bottom-navigation--grow"));
    protected override string? CssStyle => Css.Style(Height is null ? null : "height:" + Height.ToUnit());

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        b.OpenComponent<CascadingValue<MBottomNavigation>>(10);
        b.AddComponentParameter(11, "Value", this);
        b.AddComponentParameter(12, "IsFixed", true);
        b.AddComponentParameter(13, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}
