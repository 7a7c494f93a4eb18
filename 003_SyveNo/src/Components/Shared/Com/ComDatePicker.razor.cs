/*
 * Renders a date field that opens a modal calendar and tells its parent about a new date only when
 * the user confirms. While the dialog is open, Value is edited locally, and _prevDate keeps the
 * last committed date so a cancel can undo the edit. OnParametersSet resets that snapshot from the
 * parent's Value. ModalOK commits and raises ValueChanged, ModalCancel restores the snapshot, and
 * both close the dialog by clearing _modal.
 */
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComDatePicker : ComponentBase
{
    [Parameter]
    public string Label { get; set; }
    [Parameter]
    public DateOnly? Min { get; set; }
    [Parameter]
    public DateOnly? Max { get; set; }
    [Parameter]
    public DateOnly? Value { get; set; }
    [Parameter]
    public EventCallback<DateOnly?> ValueChanged { get; set; }
    [Parameter]
    public string Align { get; set; } = "left";

    protected override void OnParametersSet()
    {
        // Each time the parent supplies parameters, its Value becomes the rollback point, so a
        // cancel returns to the parent's date rather than an earlier pick.
        _prevDate = Value;
    }

    /// <summary>
    /// Starts as today but is replaced by OnParametersSet before the first render, so the parent's
    /// Value, even null, is what a cancel restores.
    /// </summary>
    private DateOnly? _prevDate = DateOnly.FromDateTime(DateTime.Now);

    public void ModalCancel()
    {
        // Undoes calendar picks made since the last commit; the parent never saw them, so only
        // local state needs restoring.
        Value = _prevDate;
        _modal = false;
    }

    public void ModalOK()
    {
        _prevDate = Value;
        _modal = false;
        // The parent is notified after the snapshot is taken, so the Value it binds back matches
        // _prevDate.
        ValueChanged.InvokeAsync(Value);
    }

    [Inject] private IPopupService _popSvc { get; set; }
    /// <summary>
    /// Bound to the dialog's Value: set when the activator opens it, cleared by either button.
    /// </summary>
    private bool _modal = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MDialog>(0);
        // A click outside the dialog does not close it, so it is left only through the buttons
        // that settle Value.
        builder.AddAttribute(1, "Persistent", true);
        builder.AddAttribute(2, "Width", (StringNumber)290);
        builder.AddAttribute(3, "Value", _modal);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _modal = value; }));
        builder.AddAttribute(5, "ActivatorContent", (RenderFragment<ActivatorProps>)(context => activator =>
        {
            if (string.IsNullOrWhiteSpace(Label))
            {
                activator.OpenElement(6, "div");
                // The activator attributes on the div are what let a click on the field open the
                // dialog.
                activator.AddMultipleAttributes(7, context.Attrs);
                activator.AddAttribute(8, "style", "text-align:left;background:#fff; border-radius:20px; width:100%; overflow:hidden; min-width:140px;");
                activator.AddContent(9, Value);
                activator.CloseElement();
                return;
            }

            activator.OpenElement(10, "div");
            activator.AddAttribute(11, "class", "py-2");
            activator.AddMultipleAttributes(12, context.Attrs);
            activator.OpenElement(13, "div");
            // Only the exact string "right" adds right alignment; any other value leaves
            // text-align unset.
            activator.AddAttribute(14, "style", "color:#999;font-size:12px; line-height:14px;height:14px; margin-bottom:2px; " + (Align == "right" ? "text-align:right" : ""));
            activator.AddContent(15, Label);
            activator.CloseElement();
            activator.AddMarkupContent(16, "\r\n        ");
            activator.OpenElement(17, "div");
            activator.AddAttribute(18, "style", "color:#333;font-size:16px; line-height:18px; height:18px; " + (Align == "right" ? "text-align:right" : ""));
            activator.AddContent(19, Value);
            activator.CloseElement();
            activator.CloseElement();
        }));
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MDatePicker<DateOnly?>>(21);
            content.AddAttribute(22, "Min", Min);
            content.AddAttribute(23, "Max", Max);
            content.AddAttribute(24, "Scrollable", true);
            content.AddAttribute(25, "Class", "MDatePicker");
            content.AddAttribute(26, "Value", Value);
            // Calendar picks change only the local Value, staying provisional until ModalOK.
            content.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => { Value = value; }));
            content.AddAttribute(28, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MSpacer>(29);
                actions.CloseComponent();
                actions.AddMarkupContent(30, "\r\n      ");
                actions.OpenComponent<MButton>(31);
                actions.AddAttribute(32, "Text", true);
                actions.AddAttribute(33, "Color", "primary");
                actions.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalCancel));
                actions.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(36, "\r\n        关闭\r\n      ")));
                actions.CloseComponent();
                actions.AddMarkupContent(37, "\r\n      ");
                actions.OpenComponent<MButton>(38);
                actions.AddAttribute(39, "Text", true);
                actions.AddAttribute(40, "Color", "primary");
                actions.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalOK));
                actions.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(43, "\r\n        确定\r\n      ")));
                actions.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
