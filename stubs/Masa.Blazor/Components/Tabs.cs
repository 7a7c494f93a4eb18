// Stand-in for Masa.Blazor (the UI library, not served here): tabs, tab items and expansion panels.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

/// <summary>
/// The tab strip. A tab's value is its Value or else its position. Clicking a tab reports it
/// through ValueChanged; with no value yet, the first tab is chosen and reported.
/// </summary>
public class MTabs : MContentBase
{
    [Parameter] public StringNumber? Value { get; set; }
    [Parameter] public EventCallback<StringNumber> ValueChanged { get; set; }
    [Parameter] public bool AlignWithTitle { get; set; }
    [Parameter] public string? BackgroundColor { get; set; }
    [Parameter] public bool Centered { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool FixedTabs { get; set; }
    /// <summary>
    /// SliderColor is never read because this stub draws no slider, whereas Masa.Blazor draws a bar
    /// under the active tab in that colour.
    /// </summary>
    [Parameter] public string? SliderColor { get; set; }

    private StringNumber? _value, _lastValue;
    private int _count;
    private StringNumber? _first;

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-tabs", Css.If(Centered, "m-tabs--centered"), Css.If(FixedTabs, "m-tabs--fixed-tabs"),
        Css.If(AlignWithTitle, "m-tabs--align-with-title"), Css.Background(BackgroundColor).Class, Css.Text(Color).Class);

    internal StringNumber Register(StringNumber? value)
    {
        var key = value ?? _count;
        _count++;
        _first ??= key;
        return key;
    }

    internal bool IsActive(StringNumber key) => (_value ?? _first) == key;

    internal async Task Select(StringNumber key)
    {
        _value = key;
        StateHasChanged();
        await ValueChanged.InvokeAsync(key);
    }

    protected override void OnParametersSet()
    {
        if (Value != _lastValue) _value = _lastValue = Value;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && _value is null && _first is not null) await Select(_first);
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "role", "tablist");
        b.OpenComponent<CascadingValue<MTabs>>(11);
        b.AddComponentParameter(12, "Value", this);
        b.AddComponentParameter(13, "IsFixed", true);
        b.AddComponentParameter(14, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}

public class MTab : MContentBase
{
    [CascadingParameter] public MTabs? Tabs { get; set; }
    [Parameter] public StringNumber? Value { get; set; }

    private StringNumber _key = 0;
    private bool Active => Tabs?.IsActive(_key) == true;

    protected override void OnInitialized() => _key = Tabs?.Register(Value) ?? Value ?? 0;

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-tab", Css.If(Active, "m-tab--active"));

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "role", "tab");
        b.AddAttribute(11, "aria-selected", Active ? "true" : "false");
        b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Tabs?.Select(_key) ?? Task.CompletedTask));
        b.AddContent(13, ChildContent);
        b.CloseElement();
    }
}

/// <summary>Shows the MTabItem whose value (Value or position) equals Value; the first when Value is null.</summary>
public class MTabsItems : MContentBase
{
    [Parameter] public StringNumber? Value { get; set; }

    private int _count;
    private StringNumber? _first;

    protected override string Tag => "div";
    protected override string? CssClass => "m-tabs-items m-window";

    internal StringNumber Register(StringNumber? value)
    {
        var key = value ?? _count;
        _count++;
        _first ??= key;
        return key;
    }

    internal bool IsActive(StringNumber key) => (Value ?? _first) == key;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.OpenComponent<CascadingValue<MTabsItems>>(10);
        b.AddComponentParameter(11, "Value", this);
        b.AddComponentParameter(12, "IsFixed", true);
        b.AddComponentParameter(13, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}

public class MTabItem : MContentBase
{
    [CascadingParameter] public MTabsItems? Items { get; set; }
    [Parameter] public StringNumber? Value { get; set; }

    private StringNumber _key = 0;

    protected override void OnInitialized() => _key = Items?.Register(Value) ?? Value ?? 0;

    protected override string Tag => "div";
    protected override string? CssClass => "m-window-item m-tab-item";

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        if (Items != null && !Items.IsActive(_key)) return;
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "role", "tabpanel");
        b.AddContent(11, ChildContent);
        b.CloseElement();
    }
}

/// <summary>
/// Here each panel opens and closes on its own, whereas Masa.Blazor by default keeps only one panel
/// of the group open and closes the others when one opens.
/// </summary>
public class MExpansionPanels : MContentBase
{
    [Parameter] public bool Flat { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-expansion-panels", Css.If(Flat, "m-expansion-panels--flat"));
}

/// <summary>A panel; its header toggles it and its content shows while it is open.</summary>
public class MExpansionPanel : MContentBase
{
    [Parameter] public bool IsActive { get; set; }

    private bool? _open;
    internal bool Open => _open ?? IsActive;

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-expansion-panel", Css.If(Open, "m-expansion-panel--active"));

    internal void Toggle()
    {
        _open = !Open;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.OpenComponent<CascadingValue<MExpansionPanel>>(10);
        b.AddComponentParameter(11, "Value", this);
        b.AddComponentParameter(12, "IsFixed", true);
        b.AddComponentParameter(13, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}

public class MExpansionPanelHeader : MBase
{
    [CascadingParameter] public MExpansionPanel? Panel { get; set; }
    [Parameter] public RenderFragment<bool>? ChildContent { get; set; }
    [Parameter] public RenderFragment? ActionsContent { get; set; }
    /// <summary>
    /// DisableIconRotate is ignored here, and no default expand icon is drawn when ActionsContent
    /// is null, whereas Masa.Blazor shows a chevron that turns as the panel opens.
    /// </summary>
    [Parameter] public bool DisableIconRotate { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var open = Panel?.Open == true;
        OpenRoot(b, "button", "m-expansion-panel-header");
        b.AddAttribute(10, "type", "button");
        b.AddAttribute(11, "aria-expanded", open ? "true" : "false");
        b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Panel?.Toggle()));
        if (ChildContent != null) b.AddContent(13, ChildContent(open));
        b.OpenElement(14, "div");
        b.AddAttribute(15, "class", "m-expansion-panel-header__icon");
        b.AddContent(16, ActionsContent);
        b.CloseElement();
        b.CloseElement();
    }
}

public class MExpansionPanelContent : MContentBase
{
    [CascadingParameter] public MExpansionPanel? Panel { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => "m-expansion-panel-content";

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        if (Panel?.Open == false) return;
        base.BuildRenderTree(b);
    }
}
