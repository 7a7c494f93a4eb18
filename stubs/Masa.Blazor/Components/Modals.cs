// Stand-in for Masa.Blazor (the UI library, not served here): dialogs, bottom sheets and menus.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

/// <summary>
/// Renders the activator, and the content from its first opening on (Eager: from the start), hidden while closed.
/// Value opens and closes it; the activator opens it and a click on the overlay closes it (unless
/// Persistent); both report through ValueChanged.
/// </summary>
public abstract class MModalBase : MContentBase
{
    [Parameter] public bool Value { get; set; }
    [Parameter] public EventCallback<bool> ValueChanged { get; set; }
    [Parameter] public RenderFragment<ActivatorProps>? ActivatorContent { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Eager { get; set; }
    /// <summary>
    /// Transition is never read here, so opening and closing happen at once, whereas Masa.Blazor
    /// animates the content with the named transition.
    /// </summary>
    [Parameter] public string? Transition { get; set; }

    private bool _lastValue;
    protected bool IsOpen { get; private set; }
    private bool _booted;

    protected abstract string Kind { get; }
    protected virtual bool CloseOnContentClick => false;
    protected virtual bool Persist => false;
    protected override string Tag => "div";
    protected override string? CssClass => Css.Join(Kind, IsOpen ? Kind + "--active" : null);

    protected override void OnParametersSet()
    {
        if (Value != _lastValue) IsOpen = _lastValue = Value;
    }

    private Task SetOpen(bool open)
    {
        if (IsOpen == open) return Task.CompletedTask;
        IsOpen = open;
        StateHasChanged();
        return ValueChanged.InvokeAsync(open);
    }

    public Task OpenAsync() => Disabled ? Task.CompletedTask : SetOpen(true);
    public Task CloseAsync() => SetOpen(false);

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        if (ActivatorContent != null)
        {
            var attrs = new Dictionary<string, object>
            {
                ["onclick"] = EventCallback.Factory.Create<MouseEventArgs>(this, () => IsOpen ? (CloseOnContentClick ? CloseAsync() : Task.CompletedTask) : OpenAsync())
            };
            b.AddContent(0, ActivatorContent(new ActivatorProps(attrs)));
        }
        _booted |= IsOpen || Eager;
        if (!_booted) return;
        if (IsOpen)
        {
            b.OpenElement(1, "div");
            b.AddAttribute(2, "class", Kind + "__overlay m-overlay");
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Persist ? Task.CompletedTask : CloseAsync()));
            b.CloseElement();
        }
        OpenRoot(b, Tag, CssClass, Css.Style(CssStyle, IsOpen ? null : "display:none"));
        b.AddAttribute(10, "role", "dialog");
        if (CloseOnContentClick) b.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        b.AddContent(12, ChildContent);
        b.CloseElement();
    }
}

public class MDialog : MModalBase
{
    [Parameter] public bool Persistent { get; set; }
    [Parameter] public bool Fullscreen { get; set; }
    [Parameter] public bool Scrollable { get; set; }
    [Parameter] public StringNumber? Width { get; set; }

    protected override string Kind => "m-dialog";
    protected override bool Persist => Persistent;
    protected override string? CssClass => Css.Join(base.CssClass, Css.If(Fullscreen, "m-dialog--fullscreen"), Css.If(Scrollable, "m-dialog--scrollable"));
    protected override string? CssStyle => Width is null || Fullscreen ? null : "max-width:" + Width.ToUnit();
}

public class MBottomSheet : MModalBase
{
    [Parameter] public bool Persistent { get; set; }

    protected override string Kind => "m-bottom-sheet";
    protected override bool Persist => Persistent;
}

/// <summary>A menu: a click on its content closes it.</summary>
public class MMenu : MModalBase
{
    /// <summary>
    /// Bottom, Left and OffsetY are ignored in this stub, and the menu is not placed next to its
    /// activator, as Masa.Blazor does.
    /// </summary>
    [Parameter] public bool Bottom { get; set; }
    [Parameter] public bool Left { get; set; }
    [Parameter] public bool OffsetY { get; set; }

    protected override string Kind => "m-menu";
    protected override bool CloseOnContentClick => true;
}
