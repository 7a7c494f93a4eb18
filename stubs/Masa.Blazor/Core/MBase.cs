// Stand-in for Masa.Blazor (the UI library, not served here): the shared base of the components.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Masa.Blazor;

/// <summary>
/// Class, Style and every attribute the component does not know (id, onclick, key...) go onto
/// the component's root element.
/// </summary>
public abstract class MBase : ComponentBase
{
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object>? Attributes { get; set; }

    /// <summary>Opens the root element with the attributes, the css classes and the style.</summary>
    protected void OpenRoot(RenderTreeBuilder b, string tag, string? css, string? style = null)
    {
        b.OpenElement(0, tag);
        b.AddMultipleAttributes(1, Attributes);
        b.AddAttribute(2, "class", Css.Join(css, Class));
        var st = Css.Style(style, Style);
        if (st != null) b.AddAttribute(3, "style", st);
    }
}

/// <summary>A component whose content is a plain render fragment.</summary>
public abstract class MContentBase : MBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected abstract string Tag { get; }
    protected abstract string? CssClass { get; }
    protected virtual string? CssStyle => null;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        b.AddContent(10, ChildContent);
        b.CloseElement();
    }
}

/// <summary>Helpers that build class and style strings.</summary>
public static class Css
{
    public static string Join(params string?[] parts) =>
        string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p!.Trim()));

    public static string? Style(params string?[] parts)
    {
        var s = string.Join(";", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p!.Trim().TrimEnd(';')));
        return s.Length == 0 ? null : s;
    }

    /// <summary>The class name when the flag is set.</summary>
    public static string? If(bool flag, string css) => flag ? css : null;

    private static bool IsCssColor(string color) =>
        color.StartsWith('#') || color.StartsWith("rgb", StringComparison.OrdinalIgnoreCase) || color.StartsWith("hsl", StringComparison.OrdinalIgnoreCase);

    /// <summary>A theme or palette colour name becomes classes; a CSS colour becomes a background style.</summary>
    public static (string? Class, string? Style) Background(string? color)
    {
        if (string.IsNullOrWhiteSpace(color)) return (null, null);
        return IsCssColor(color) ? (null, $"background-color:{color};border-color:{color}") : (color, null);
    }

    /// <summary>The same for the text colour: "primary" gives "primary--text".</summary>
    public static (string? Class, string? Style) Text(string? color)
    {
        if (string.IsNullOrWhiteSpace(color)) return (null, null);
        if (IsCssColor(color)) return (null, $"color:{color}");
        var words = color.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return (Join(words.Select((w, i) => i == 0 ? w + "--text" : "text--" + w).ToArray()), null);
    }

    public static string? Elevation(BlazorComponent.StringNumber? elevation) =>
        elevation is null ? null : "elevation-" + elevation;
}
