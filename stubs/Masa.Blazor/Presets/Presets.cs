// Stand-in for Masa.Blazor (the UI library, not served here): the presets SyveNo uses (mobile date picker, popup parts).
using System.Globalization;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor.Presets;

public enum DatePrecision { Year, Month, Day }

/// <summary>
/// A date picked in a sheet: the activator opens it, the date input chooses, "确定" reports the
/// date through ValueChanged and closes, "取消" closes.
/// </summary>
public class PMobileDatePicker : ComponentBase
{
    [Parameter] public DateOnly Value { get; set; }
    [Parameter] public EventCallback<DateOnly> ValueChanged { get; set; }
    [Parameter] public DateOnly? Min { get; set; }
    [Parameter] public DateOnly? Max { get; set; }
    [Parameter] public Func<DatePrecision, int, string>? Formatter { get; set; }
    [Parameter] public RenderFragment<ActivatorProps>? ActivatorContent { get; set; }

    private bool _open;
    private DateOnly? _pending;

    private static string Iso(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Formatter only builds this caption here, whereas the Masa Blazor preset uses it to label the
    /// items of its year, month and day columns.
    /// </summary>
    private string Caption(DateOnly d) => Formatter == null ? Iso(d)
        : Formatter(DatePrecision.Year, d.Year) + Formatter(DatePrecision.Month, d.Month) + Formatter(DatePrecision.Day, d.Day);

    private void Open()
    {
        _pending = Value == default ? DateOnly.FromDateTime(DateTime.Today) : Value;
        _open = true;
    }

    private async Task ConfirmAsync()
    {
        _open = false;
        if (_pending is { } d) await ValueChanged.InvokeAsync(d);
    }

    private void Pick(string? text)
    {
        if (DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && !(d < Min) && !(d > Max))
            _pending = d;
    }

    private static void Button(RenderTreeBuilder b, string css, string text, EventCallback<MouseEventArgs> click)
    {
        b.OpenElement(0, "button");
        b.AddAttribute(1, "type", "button");
        b.AddAttribute(2, "class", css);
        b.AddAttribute(3, "onclick", click);
        b.AddContent(4, text);
        b.CloseElement();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var attrs = new Dictionary<string, object> { ["onclick"] = EventCallback.Factory.Create<MouseEventArgs>(this, Open) };
        b.AddContent(0, ActivatorContent?.Invoke(new ActivatorProps(attrs)));
        if (!_open) return;
        b.OpenElement(1, "div");
        b.AddAttribute(2, "class", "m-bottom-sheet__overlay m-overlay");
        b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = false));
        b.CloseElement();
        b.OpenElement(4, "div");
        b.AddAttribute(5, "class", "m-bottom-sheet m-bottom-sheet--active p-mobile-date-picker");
        b.OpenElement(6, "div");
        b.AddAttribute(7, "class", "p-mobile-date-picker__toolbar");
        b.OpenRegion(8);
        Button(b, "p-mobile-date-picker__cancel", "取消", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = false));
        b.CloseRegion();
        b.OpenElement(9, "span");
        b.AddAttribute(10, "class", "p-mobile-date-picker__caption");
        b.AddContent(11, _pending is { } p ? Caption(p) : "");
        b.CloseElement();
        b.OpenRegion(12);
        Button(b, "p-mobile-date-picker__ok", "确定", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmAsync));
        b.CloseRegion();
        b.CloseElement();
        // The date is picked in the browser's own date input, whereas the Masa Blazor preset shows
        // scrolling year, month and day columns.
        b.OpenElement(13, "input");
        b.AddAttribute(14, "type", "date");
        if (Min != null) b.AddAttribute(15, "min", Iso(Min.Value));
        if (Max != null) b.AddAttribute(16, "max", Iso(Max.Value));
        if (_pending != null) b.AddAttribute(17, "value", Iso(_pending.Value));
        b.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Pick(e.Value?.ToString())));
        b.CloseElement();
        b.CloseElement();
    }
}

public enum SnackPosition { TopLeft, TopCenter, TopRight, Center, BottomLeft, BottomCenter, BottomRight }

/// <summary>The toasts of the popup service (PopupService.Snackbar in the defaults configures it).</summary>
public class Snackbar : ComponentBase
{
    [Parameter] public SnackPosition Position { get; set; } = SnackPosition.TopCenter;
    [Parameter] public bool Closeable { get; set; }
    [Parameter] public int MaxCount { get; set; }
    [Parameter] public int Timeout { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public IReadOnlyList<PopupService.Toast> Items { get; set; } = Array.Empty<PopupService.Toast>();
    [Parameter] public EventCallback<PopupService.Toast> OnClose { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var position = string.Concat(Position.ToString().Select((c, i) => char.IsUpper(c) && i > 0 ? "-" + char.ToLowerInvariant(c) : char.ToLowerInvariant(c).ToString()));
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "m-snack-wrapper m-snack--" + position);
        foreach (var toast in MaxCount > 0 ? Items.TakeLast(MaxCount) : Items)
        {
            b.OpenElement(2, "div");
            b.SetKey(toast);
            b.AddAttribute(3, "class", Css.Join("m-snack", "m-snack--" + toast.Type.ToString().ToLowerInvariant(), Css.If(Outlined, "m-snack--outlined")));
            b.AddAttribute(4, "role", "status");
            b.OpenElement(5, "span");
            b.AddAttribute(6, "class", "m-snack__content");
            b.AddContent(7, toast.Text);
            b.CloseElement();
            if (Closeable)
            {
                b.OpenElement(8, "button");
                b.AddAttribute(9, "type", "button");
                b.AddAttribute(10, "class", "m-snack__close");
                b.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClose.InvokeAsync(toast)));
                b.AddContent(12, "×");
                b.CloseElement();
            }
            b.CloseElement();
        }
        b.CloseElement();
    }
}

/// <summary>The popup service's busy overlay with a spinning circle.</summary>
public class ProgressCircular : ComponentBase
{
    [Parameter] public string? Color { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "m-overlay m-progress-overlay");
        b.OpenComponent<MProgressCircular>(2);
        b.AddComponentParameter(3, nameof(MProgressCircular.Indeterminate), true);
        b.AddComponentParameter(4, nameof(MProgressCircular.Color), Color);
        b.AddComponentParameter(5, nameof(MProgressCircular.Size), (StringNumber)64);
        b.CloseComponent();
        b.CloseElement();
    }
}

/// <summary>The popup service's loading bar at the top of the page.</summary>
public class ProgressLinear : ComponentBase
{
    [Parameter] public string? Color { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<MProgressLinear>(0);
        b.AddComponentParameter(1, nameof(MProgressLinear.Indeterminate), true);
        b.AddComponentParameter(2, nameof(MProgressLinear.Color), Color);
        b.AddComponentParameter(3, nameof(MProgressLinear.Class), "m-progress-linear--top");
        b.CloseComponent();
    }
}

/// <summary>What a confirm dialog shows.</summary>
public class ConfirmOptions
{
    public string? Title { get; set; }
    public string? Content { get; set; }
    public RenderFragment? ContentContent { get; set; }
    public string? OkText { get; set; }
    public string? CancelText { get; set; }
    public Action<ModalButtonProps>? OkProps { get; set; }
    public Action<ModalButtonProps>? CancelProps { get; set; }
    public AlertTypes Type { get; set; }
}

public class ModalButtonProps
{
    public string? Class { get; set; }
}
