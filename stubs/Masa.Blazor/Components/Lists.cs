// Stand-in for Masa.Blazor (the UI library, not served here): lists, item groups, virtual and infinite scroll.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using OneOf;

namespace Masa.Blazor;

public class MList : MContentBase
{
    [Parameter] public string? Color { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Flat { get; set; }
    [Parameter] public bool Nav { get; set; }
    [Parameter] public bool TwoLine { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-list", Css.If(Dense, "m-list--dense"), Css.If(Flat, "m-list--flat"),
        Css.If(Nav, "m-list--nav"), Css.If(TwoLine, "m-list--two-line"), Css.Background(Color).Class);
    protected override string? CssStyle => Css.Background(Color).Style;
}

/// <summary>Selects its items: one (Value/ValueChanged) or, with Multiple, several.</summary>
public class MListItemGroup : MContentBase
{
    [Parameter] public StringNumber? Value { get; set; }
    [Parameter] public EventCallback<StringNumber?> ValueChanged { get; set; }
    [Parameter] public bool Multiple { get; set; }
    [Parameter] public string? ActiveClass { get; set; }

    private StringNumber? _value, _lastValue;
    private readonly List<StringNumber> _values = new();
    private int _count;

    protected override string Tag => "div";
    protected override string? CssClass => "m-item-group m-list-item-group";

    internal int Register() => _count++;

    protected override void OnParametersSet()
    {
        if (Value != _lastValue) _value = _lastValue = Value;
    }

    internal bool IsActive(StringNumber key) => Multiple ? _values.Contains(key) : _value == key;

    internal async Task Toggle(StringNumber key)
    {
        if (Multiple)
        {
            // With Multiple the selection stays in _values and no callback reports it, whereas
            // Masa.Blazor hands the list of selected values back to its caller.
            if (!_values.Remove(key)) _values.Add(key);
        }
        else
        {
            _value = _value == key ? null : key;
            await ValueChanged.InvokeAsync(_value);
        }
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass);
        b.AddAttribute(10, "role", "listbox");
        b.OpenComponent<CascadingValue<MListItemGroup>>(11);
        b.AddComponentParameter(12, "Value", this);
        b.AddComponentParameter(13, "IsFixed", true);
        b.AddComponentParameter(14, "ChildContent", ChildContent);
        b.CloseComponent();
        b.CloseElement();
    }
}

/// <summary>A row; inside an MListItemGroup a click selects it (by Value, or by position).</summary>
public class MListItem : MContentBase
{
    [CascadingParameter] public MListItemGroup? Group { get; set; }

    [Parameter] public StringNumber? Value { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public RenderFragment<ItemContext>? ItemContent { get; set; }

    private int _index;
    private StringNumber Key => Value ?? _index;
    private bool Active => Group?.IsActive(Key) == true;

    protected override void OnInitialized() => _index = Group?.Register() ?? 0;

    protected override string Tag => "div";
    protected override string? CssClass => Css.Join("m-list-item", Css.If(Active, "m-list-item--active"), Css.If(Active, Group?.ActiveClass ?? ""),
        Css.If(Disabled, "m-list-item--disabled"), Css.Background(Color).Class);
    protected override string? CssStyle => Css.Background(Color).Style;

    private async Task Click(MouseEventArgs e)
    {
        if (Disabled) return;
        if (Group != null) await Group.Toggle(Key);
        await OnClick.InvokeAsync(e);
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, Tag, CssClass, CssStyle);
        b.AddAttribute(10, "role", Group != null ? "option" : "listitem");
        if (Group != null) b.AddAttribute(11, "aria-selected", Active ? "true" : "false");
        b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
        if (ItemContent != null) b.AddContent(13, ItemContent(new ItemContext(Active)));
        else b.AddContent(14, ChildContent);
        b.CloseElement();
    }
}

public class MListItemContent : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__content";
}

public class MListItemTitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__title";
}

public class MListItemSubtitle : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__subtitle";
}

public class MListItemAction : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__action";
}

public class MListItemActionText : MContentBase
{
    protected override string Tag => "span";
    protected override string? CssClass => "m-list-item__action-text";
}

public class MListItemIcon : MContentBase
{
    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__icon";
}

public class MListItemAvatar : MContentBase
{
    [Parameter] public StringNumber? Size { get; set; }

    protected override string Tag => "div";
    protected override string? CssClass => "m-list-item__avatar m-avatar";
    protected override string? CssStyle => Size is null ? null : $"width:{Size.ToUnit()};height:{Size.ToUnit()}";
}

/// <summary>All the items in a scrolling box, then the Loader; Ref is the box.</summary>
public class MVirtualScroll<TItem> : MBase
{
    [Parameter] public IEnumerable<TItem>? Items { get; set; }
    [Parameter] public RenderFragment<TItem>? ItemContent { get; set; }
    [Parameter] public RenderFragment? Loader { get; set; }

    public ElementReference Ref { get; private set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "div", "m-virtual-scroll", "overflow-y:auto");
        b.AddElementReferenceCapture(10, r => Ref = r);
        // Every item is rendered on each pass in this stub, unlike Masa.Blazor, whose virtual
        // scroll renders only the items in or near the visible part of the box.
        foreach (var item in Items ?? Enumerable.Empty<TItem>())
        {
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "m-virtual-scroll__item");
            if (ItemContent != null) b.AddContent(13, ItemContent(item));
            b.CloseElement();
        }
        b.AddContent(14, Loader);
        b.CloseElement();
    }
}

public enum InfiniteScrollLoadStatus { Ok, Empty, Error }

/// <summary>What OnLoad receives; the handler sets Status.</summary>
public class InfiniteScrollLoadEventArgs
{
    public InfiniteScrollLoadStatus Status { get; set; } = InfiniteScrollLoadStatus.Ok;
}

/// <summary>
/// Calls OnLoad once it is shown, then shows the state the handler set: a "load more" button
/// (LoadMoreContent) while there may be more, "暂无数据" when empty, a retry button on error.
/// </summary>
public class MInfiniteScroll : MBase
{
    [Parameter] public EventCallback<InfiniteScrollLoadEventArgs> OnLoad { get; set; }
    /// <summary>
    /// Parent is never read in this stub, so OnLoad runs only on first render and on button clicks,
    /// whereas Masa.Blazor watches that scroll container and calls OnLoad again as the user nears
    /// the end.
    /// </summary>
    [Parameter] public OneOf<ElementReference, string>? Parent { get; set; }
    [Parameter] public RenderFragment<Func<Task>>? LoadMoreContent { get; set; }

    private bool _loading;
    private InfiniteScrollLoadStatus? _status;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender) await LoadAsync();
    }

    public async Task LoadAsync()
    {
        if (_loading) return;
        _loading = true;
        StateHasChanged();
        var args = new InfiniteScrollLoadEventArgs();
        try
        {
            await OnLoad.InvokeAsync(args);
            _status = args.Status;
        }
        catch (Exception)
        {
            // As when the load runs from the scroll observer: a failed load shows the retry button.
            _status = InfiniteScrollLoadStatus.Error;
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    private void Button(RenderTreeBuilder b, string text)
    {
        b.OpenComponent<MButton>(0);
        b.AddComponentParameter(1, nameof(MButton.Text), true);
        b.AddComponentParameter(2, nameof(MButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
        b.AddComponentParameter(3, nameof(MButton.ChildContent), (RenderFragment)(c => c.AddContent(0, text)));
        b.CloseComponent();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "div", Css.Join("m-infinite-scroll", _loading ? "m-infinite-scroll--loading" : "m-infinite-scroll--" + _status?.ToString().ToLowerInvariant()));
        if (_loading)
        {
            b.OpenComponent<MProgressCircular>(10);
            b.AddComponentParameter(11, nameof(MProgressCircular.Indeterminate), true);
            b.AddComponentParameter(12, nameof(MProgressCircular.Size), (StringNumber)24);
            b.CloseComponent();
        }
        else if (_status == InfiniteScrollLoadStatus.Empty)
        {
            b.OpenElement(13, "div");
            b.AddAttribute(14, "class", "m-infinite-scroll__empty");
            b.AddContent(15, "暂无数据");
            b.CloseElement();
        }
        else if (_status == InfiniteScrollLoadStatus.Error)
        {
            b.OpenElement(16, "div");
            b.AddAttribute(17, "class", "m-infinite-scroll__error");
            b.AddContent(18, "加载失败");
            b.CloseElement();
            b.OpenRegion(19);
            Button(b, "重试");
            b.CloseRegion();
        }
        else if (_status == InfiniteScrollLoadStatus.Ok)
        {
            if (LoadMoreContent != null) b.AddContent(20, LoadMoreContent(LoadAsync));
            else
            {
                b.OpenRegion(21);
                Button(b, "加载更多");
                b.CloseRegion();
            }
        }
        b.CloseElement();
    }
}
