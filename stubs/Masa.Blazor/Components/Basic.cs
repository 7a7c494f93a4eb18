// Stand-in for Masa.Blazor (the UI library, not served here): buttons, icons, chips, images and progress indicators.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

/// <summary>
/// A button (a link when Href is set). Disabled or Loading buttons do not click. A submit button
/// inside an MForm submits that form; inside an MBottomNavigation the button whose Value is the
/// navigation's Value is marked active.
/// </summary>
public class MButton : MContentBase
{
    [CascadingParameter] public MForm? Form { get; set; }
    [CascadingParameter] public MBottomNavigation? Navigation { get; set; }

    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public StringNumber? Value { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Loading { get; set; }
    [Parameter] public string? Href { get; set; }
    [Parameter] public string? Type { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Block { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Light { get; set; }
    [Parameter] public bool Depressed { get; set; }
    [Parameter] public StringNumber? Elevation { get; set; }
    [Parameter] public bool Fab { get; set; }
    [Parameter] public bool Icon { get; set; }
    [Parameter] public bool Large { get; set; }
    [Parameter] public bool Small { get; set; }
    [Parameter] public bool XSmall { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public bool Rounded { get; set; }
    [Parameter] public bool Text { get; set; }

    private bool Submits => Type == "submit" && Form != null;
    private bool Flat => Text || Outlined || Icon;

    protected override string Tag => Href != null && !Disabled ? "a" : "button";
    protected override string? CssClass => Css.Join("m-btn",
        Css.If(Block, "m-btn--block"), Css.If(Depressed, "m-btn--depressed"), Css.If(Fab, "m-btn--fab"),
        Css.If(Icon, "m-btn--icon"), Css.If(Large, "m-size--large"), Css.If(Small, "m-size--small"),
        Css.If(XSmall, "m-size--x-small"), Css.If(Outlined, "m-btn--outlined"), Css.If(Rounded, "m-btn--rounded"),
        Css.If(Text, "m-btn--text"), Css.If(Dark, "theme--dark"), Css.If(Light, "theme--light"),
        Css.If(Disabled, "m-btn--disabled"), Css.If(Loading, "m-btn--loading"), Css.Elevation(Elevation),
        Css.If(NavActive, "m-btn--active"), NavActive ? Css.Text(Navigation!.Color).Class : null,
        Flat ? Css.Text(Color).Class : Css.Background(Color).Class);
    protected override string? CssStyle => Css.Style(Flat ? Css.Text(Color).Style : Css.Background(Color).Style,
        NavActive ? Css.Text(Navigation!.Color).Style : null);
    private bool NavActive => Value is not null && Navigation?.Value == Value;

    private async Task Click(MouseEventArgs e)
    {
        if (Disabled || Loading) return;
        await OnClick.InvokeAsync(e);
        if (Submits) await Form!.SubmitAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        if (Tag == "a") b.AddAttribute(10, "href", Href);
        else
        {
            b.AddAttribute(11, "type", Type ?? "button");
            b.AddAttribute(12, "disabled", Disabled || Loading);
        }
        b.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
        if (Submits) b.AddEventPreventDefaultAttribute(14, "onclick", true);
        b.OpenElement(15, "span");
        b.AddAttribute(16, "class", "m-btn__content");
        b.AddContent(17, ChildContent);
        b.CloseElement();
        if (Loading)
        {
            b.OpenElement(18, "span");
            b.AddAttribute(19, "class", "m-btn__loader");
            b.OpenComponent<MProgressCircular>(20);
            b.AddComponentParameter(21, nameof(MProgressCircular.Indeterminate), true);
            b.AddComponentParameter(22, nameof(MProgressCircular.Size), (StringNumber)20);
            b.CloseComponent();
            b.CloseElement();
        }
        b.CloseElement();
    }
}

/// <summary>An icon: a text content like "mdi-close" becomes the icon's class.</summary>
public class MIcon : MContentBase
{
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public StringNumber? Size { get; set; }
    [Parameter] public bool Small { get; set; }
    [Parameter] public bool XSmall { get; set; }
    [Parameter] public bool XLarge { get; set; }

    protected override string Tag => "i";
    protected override string? CssClass => Css.Join("m-icon mdi", IconName(), Css.If(Small, "m-icon--small"),
        Css.If(XSmall, "m-icon--x-small"), Css.If(XLarge, "m-icon--x-large"), Css.If(Dark, "theme--dark"), Css.Text(Color).Class);
    protected override string? CssStyle => Css.Style(Css.Text(Color).Style, Size is null ? null : "font-size:" + Size.ToUnit());

    /// <summary>The content's text when it is only text.</summary>
    private string? IconName()
    {
        if (ChildContent == null) return null;
        var rb = new RenderTreeBuilder();
        ChildContent(rb);
        var frames = rb.GetFrames();
        var text = "";
        for (var i = 0; i < frames.Count; i++)
        {
            var f = frames.Array[i];
            if (f.FrameType == RenderTreeFrameType.Text) text += f.TextContent;
            else if (f.FrameType == RenderTreeFrameType.Markup) text += f.MarkupContent;
            else return null;
        }
        text = text.Trim();
        return text.Length > 0 && !text.Contains('<') ? text : null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var name = IconName();
        OpenRoot(b, "i", CssClass, CssStyle);
        if (OnClick.HasDelegate) b.AddAttribute(10, "onclick", OnClick);
        if (name == null) b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MChip : MContentBase
{
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public string? TextColor { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Label { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public bool Small { get; set; }
    [Parameter] public bool XSmall { get; set; }

    protected override string Tag => "span";
    protected override string? CssClass => Css.Join("m-chip", Css.If(Label, "m-chip--label"), Css.If(Outlined, "m-chip--outlined"),
        Css.If(Small, "m-size--small"), Css.If(XSmall, "m-size--x-small"), Css.If(Dark, "theme--dark"),
        Outlined ? Css.Text(Color).Class : Css.Background(Color).Class, Css.Text(TextColor).Class);
    protected override string? CssStyle => Css.Style(Outlined ? Css.Text(Color).Style : Css.Background(Color).Style, Css.Text(TextColor).Style);

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        if (OnClick.HasDelegate) b.AddAttribute(10, "onclick", OnClick);
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MAvatar : MContentBase
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public StringNumber? Size { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-avatar", Css.Background(Color).Class);
    protected override string? CssStyle => Css.Style(Css.Background(Color).Style,
        Size is null ? null : $"width:{Size.ToUnit()};height:{Size.ToUnit()};min-width:{Size.ToUnit()}");
}

/// <summary>A badge (Content or BadgeContent) over the content, shown while Value is true.</summary>
public class MBadge : MContentBase
{
    [Parameter] public bool Value { get; set; } = true;
    [Parameter] public StringNumber? Content { get; set; }
    [Parameter] public RenderFragment? BadgeContent { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Avatar { get; set; }
    [Parameter] public bool Bordered { get; set; }
    [Parameter] public bool OverLap { get; set; }

    protected override string Tag => "span";
    protected override string? CssClass => Css.Join("m-badge", Css.If(Avatar, "m-badge--avatar"), Css.If(Bordered, "m-badge--bordered"), Css.If(OverLap, "m-badge--overlap"));

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.AddContent(10, ChildContent);
        if (Value)
        {
            b.OpenElement(11, "span");
            b.AddAttribute(12, "class", Css.Join("m-badge__badge", Css.Background(Color).Class));
            b.AddAttribute(13, "style", Css.Background(Color).Style);
            if (BadgeContent != null) b.AddContent(14, BadgeContent);
            else b.AddContent(15, Content?.ToString());
            b.CloseElement();
        }
        b.CloseElement();
    }
}

/// <summary>An image; PlaceholderContent shows while there is no source.</summary>
public class MImage : MBase
{
    [Parameter] public string? Src { get; set; }
    [Parameter] public string? LazySrc { get; set; }
    [Parameter] public string? Gradient { get; set; }
    [Parameter] public StringNumber? Width { get; set; }
    [Parameter] public StringNumber? Height { get; set; }
    [Parameter] public RenderFragment? PlaceholderContent { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // The gradient here is the root's background, and an img that fills the whole box covers
        // it; the library instead lays the gradient over the image.
        OpenRoot(b, "div", "m-image", Css.Style(Width is null ? null : "width:" + Width.ToUnit(),
            Height is null ? null : "height:" + Height.ToUnit(), Gradient is null ? null : $"background-image:linear-gradient({Gradient})"));
        if (OnClick.HasDelegate) b.AddAttribute(10, "onclick", OnClick);
        // Src is used as soon as it is set, and LazySrc only while Src is empty, so nothing
        // low-resolution shows first while Src loads, unlike the library, which shows LazySrc
        // until Src has loaded.
        var src = string.IsNullOrEmpty(Src) ? LazySrc : Src;
        if (string.IsNullOrEmpty(Src)) b.AddContent(11, PlaceholderContent);
        if (!string.IsNullOrEmpty(src))
        {
            b.OpenElement(12, "img");
            b.AddAttribute(13, "src", src);
            b.AddAttribute(14, "alt", "");
            b.AddAttribute(15, "style", "width:100%;height:100%;object-fit:cover");
            b.CloseElement();
        }
        b.CloseElement();
    }
}

public class MAlert : MContentBase
{
    [Parameter] public AlertTypes Type { get; set; }
    [Parameter] public StringBoolean? Icon { get; set; }
    [Parameter] public bool Prominent { get; set; }
    [Parameter] public bool Text { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-alert", Type == AlertTypes.None ? null : Type.ToString().ToLowerInvariant(),
        Css.If(Prominent, "m-alert--prominent"), Css.If(Text, "m-alert--text"));

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "role", "alert");
        // Only a string Icon draws an icon here; a Type on its own, or Icon set to true, draws
        // none, whereas the library shows the type's default icon.
        if (Icon is { IsBool: false })
        {
            b.OpenElement(11, "i");
            b.AddAttribute(12, "class", "m-icon mdi " + Icon.String);
            b.CloseElement();
        }
        b.OpenElement(13, "div");
        b.AddAttribute(14, "class", "m-alert__content");
        b.AddContent(15, ChildContent);
        b.CloseElement();
        b.CloseElement();
    }
}

public class MProgressCircular : MContentBase
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Indeterminate { get; set; }
    [Parameter] public StringNumber? Size { get; set; }
    [Parameter] public StringNumber? Width { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-progress-circular", Css.If(Indeterminate, "m-progress-circular--indeterminate"), Css.Text(Color).Class);
    protected override string? CssStyle => Css.Style(Css.Text(Color).Style,
        Size is null ? null : $"width:{Size.ToUnit()};height:{Size.ToUnit()}", Width is null ? null : "border-width:" + Width.ToUnit());

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // Only a div holding the content is drawn, with no ring, while the library draws an SVG
        // circle.
        OpenRoot(b, Tag, CssClass, CssStyle);
        b.AddAttribute(10, "role", "progressbar");
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

public class MProgressLinear : MBase
{
    [Parameter] public double Value { get; set; }
    [Parameter] public bool Indeterminate { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public StringNumber? Height { get; set; }
    [Parameter] public bool Striped { get; set; }
    [Parameter] public RenderFragment<double>? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "div", Css.Join("m-progress-linear", Css.If(Striped, "m-progress-linear--striped"), Css.If(Indeterminate, "m-progress-linear--indeterminate")),
            Height is null ? null : "height:" + Height.ToUnit());
        b.AddAttribute(10, "role", "progressbar");
        b.AddAttribute(11, "aria-valuenow", Value);
        b.OpenElement(12, "div");
        b.AddAttribute(13, "class", Css.Join("m-progress-linear__bar", Css.Background(Color).Class));
        b.AddAttribute(14, "style", Css.Style(Css.Background(Color).Style, "width:" + (Indeterminate ? 100 : Value).ToString(System.Globalization.CultureInfo.InvariantCulture) + "%"));
        b.CloseElement();
        if (ChildContent != null) b.AddContent(15, ChildContent(Value));
        b.CloseElement();
    }
}

/// <summary>A grey placeholder while Loading is true, the content afterwards.</summary>
public class MSkeletonLoader : MContentBase
{
    [Parameter] public bool Loading { get; set; }
    [Parameter] public string? Type { get; set; }
    [Parameter] public StringNumber? Elevation { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-skeleton-loader", Type is null ? null : "m-skeleton-loader--" + Type, Css.Elevation(Elevation));

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // The placeholder is one empty div, whatever Type names, whereas the library draws the
        // shapes that belong to that type.
        if (!Loading && ChildContent != null) { b.AddContent(0, ChildContent); return; }
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "aria-busy", "true");
        b.CloseElement();
    }
}

/// <summary>The slides, one after another (no automatic cycling here).</summary>
public class MCarousel : MContentBase
{
    [Parameter] public bool Continuous { get; set; }
    [Parameter] public bool Cycle { get; set; }
    [Parameter] public int Interval { get; set; }
    [Parameter] public bool ShowArrows { get; set; } = true;
    [Parameter] public bool HideDelimiterBackground { get; set; }
    [Parameter] public string? DelimiterIcon { get; set; }
    [Parameter] public StringNumber? Height { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => "m-carousel";
    /// <summary>
    /// Continuous, Cycle, Interval, ShowArrows, HideDelimiterBackground and DelimiterIcon are never
    /// read, so every item shows at once with no arrows or delimiters; the library shows one slide
    /// at a time with that navigation.
    /// </summary>
    protected override string? CssStyle => Height is null ? null : "height:" + Height.ToUnit();
}

public class MCarouselItem : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-carousel__item";
}
