/*
 * Lets the user pick a departure and a return date in one dialog and hands them back as a sorted
 * list. The activator row shows DepartureDate and ArrivalDate side by side, and clicking it opens
 * a persistent dialog with a multi-select date picker bound to the private dates list.
 * OnInitialized seeds that list from the two parameters, VChange trims each new selection to its
 * last two entries, and ModalOK checks the count, closes the dialog and raises ValueChanged, while
 * ModalCancel only closes it. The shown dates come from the parameters, which this component never
 * changes, so the parent has to update them from the emitted list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Masa.Blazor;
using BlazorComponent;
using SyveNo.Libraries;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComRoundTripDatePicker : ComponentBase
{
    [Parameter]
    public DateOnly? Min { get; set; }

    [Parameter]
    public DateOnly? Max { get; set; }

    [Parameter] public DateOnly? Value { get; set; }
    /// <summary>
    /// Raised with one or two dates in ascending order, not with a single DateOnly.
    /// </summary>
    [Parameter] public EventCallback<List<DateOnly>> ValueChanged { get; set; }

    [Inject] private IPopupService _popSvc { get; set; } = default!;

    [Parameter]
    public string Align { get; set; } = "left";

    /// <summary>
    /// Both dates default to today's date at the time the component is created.
    /// </summary>
    [Parameter]
    public DateOnly? DepartureDate { get; set; } = DateOnly.FromDateTime(DateTime.Now);

    [Parameter]
    public DateOnly? ArrivalDate { get; set; } = DateOnly.FromDateTime(DateTime.Now);

    /// <summary>
    /// Dialog visibility: opened through the activator attributes and closed by ModalCancel or
    /// ModalOK.
    /// </summary>
    private bool _modal = false;

    /// <summary>
    /// The picker's current selection, holding at most two dates after OnInitialized or VChange.
    /// </summary>
    List<DateOnly> dates = new List<DateOnly>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MRow>(0);
        builder.AddAttribute(1, "Justify", (StringEnum<JustifyTypes>)JustifyTypes.End);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MDialog>(3);
            row.AddAttribute(4, "Persistent", true);
            row.AddAttribute(5, "Width", (StringNumber)290);
            row.AddAttribute(6, "Value", _modal);
            row.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _modal = value));
            row.AddAttribute(8, "ActivatorContent", (RenderFragment<ActivatorProps>)(context => activator =>
            {
                activator.OpenComponent<MRow>(9);
                // Spreads the dialog's activator attributes, including its click handler, onto the
                // row so clicking either date opens the dialog.
                activator.AddMultipleAttributes(10, context.Attrs);
                activator.AddAttribute(11, "ChildContent", (RenderFragment)(cols =>
                {
                    cols.OpenComponent<MCol>(12);
                    cols.AddAttribute(13, "Cols", (StringNumber)6);
                    cols.AddAttribute(14, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenElement(15, "div");
                        col.AddAttribute(16, "class", "do");
                        col.OpenComponent<MContainer>(17);
                        col.AddAttribute(18, "ChildContent", (RenderFragment)(container =>
                        {
                            container.OpenElement(19, "div");
                            container.AddAttribute(20, "class", "py-2");
                            container.AddMarkupContent(21, "<div style=\"color:#999;font-size:12px; line-height:14px;height:14px; margin-bottom:2px; text-align:left\">去程日期</div>");
                            container.OpenElement(22, "div");
                            container.AddAttribute(23, "style", "color:#333;font-size:16px; line-height:18px; height:18px; text-align:left");
                            // A null date renders nothing; otherwise the DateOnly is formatted
                            // with the current culture.
                            container.AddContent(24, DepartureDate);
                            container.CloseElement();
                            container.CloseElement();
                        }));
                        col.CloseComponent();
                        col.CloseElement();
                    }));
                    cols.CloseComponent();
                    cols.OpenComponent<MCol>(25);
                    cols.AddAttribute(26, "Cols", (StringNumber)6);
                    cols.AddAttribute(27, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenElement(28, "div");
                        col.AddAttribute(29, "class", "do");
                        col.OpenComponent<MContainer>(30);
                        col.AddAttribute(31, "ChildContent", (RenderFragment)(container =>
                        {
                            container.OpenElement(32, "div");
                            container.AddAttribute(33, "class", "py-2");
                            container.AddMarkupContent(34, "<div style=\"color:#999;font-size:12px; line-height:14px;height:14px; margin-bottom:2px;text-align:right\">回程日期</div>");
                            container.OpenElement(35, "div");
                            container.AddAttribute(36, "style", "color:#333;font-size:16px; line-height:18px; height:18px; text-align:right");
                            container.AddContent(37, ArrivalDate);
                            container.CloseElement();
                            container.CloseElement();
                        }));
                        col.CloseComponent();
                        col.CloseElement();
                    }));
                    cols.CloseComponent();
                }));
                activator.CloseComponent();
            }));
            row.AddAttribute(38, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<MDatePicker<List<DateOnly>>>(39);
                dialog.AddAttribute(40, "Min", Min);
                dialog.AddAttribute(41, "Max", Max);
                dialog.AddAttribute(42, "Multiple", true);
                dialog.AddAttribute(43, "Value", dates);
                // Every selection change goes through VChange, which trims the list before storing
                // it.
                dialog.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<List<DateOnly>>(this, v => VChange(v)));
                dialog.AddAttribute(45, "Scrollable", true);
                dialog.AddAttribute(46, "Class", "MDatePicker");
                dialog.AddAttribute(47, "ChildContent", (RenderFragment)(picker =>
                {
                    picker.OpenComponent<MSpacer>(48);
                    picker.CloseComponent();
                    picker.OpenComponent<MButton>(49);
                    picker.AddAttribute(50, "Text", true);
                    picker.AddAttribute(51, "Color", "primary");
                    picker.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalCancel));
                    picker.AddAttribute(53, "ChildContent", (RenderFragment)(button => button.AddContent(54, "关闭")));
                    picker.CloseComponent();
                    picker.OpenComponent<MButton>(55);
                    picker.AddAttribute(56, "Text", true);
                    picker.AddAttribute(57, "Color", "primary");
                    picker.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalOK));
                    picker.AddAttribute(59, "ChildContent", (RenderFragment)(button => button.AddContent(60, "确定")));
                    picker.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once, so later changes to DepartureDate or ArrivalDate do not reseed the picker; with
    /// both left at their default, dates starts as two copies of today.
    /// </summary>
    protected override void OnInitialized()
    {
        dates = new List<DateOnly>();
        if (DepartureDate != null)
        {
            dates.Add(DepartureDate.Value);
        }
        if (ArrivalDate != null)
        {
            dates.Add(ArrivalDate.Value);
        }
    }

    public void VChange(List<DateOnly> v)
    {
        // Keeps the last two entries: with five entries index is 3 and the first three are
        // removed, while with two or fewer, index is 0 or negative and nothing is removed.
        var index = v.Count - 2;

        if (index > 0)
        {
            v.RemoveRange(0, index);
        }

        // The same list instance from the picker is kept; the EventCallback re-renders this
        // component, so no StateHasChanged call is needed.
        dates = v;
    }

    public void ModalCancel()
    {
        // Closing this way keeps the current selection and raises nothing, so reopening shows the
        // same dates.
        _modal = false;
    }

    public async Task ModalOK()
    {
        // Rejects an empty selection, and the dialog stays open until one or two dates are chosen.
        if (dates.Count != 1 && dates.Count != 2)
        {
            await _popSvc.ShowToast("请选择合适的日期数量");
            return;
        }

        _modal = false;

        // Emits a sorted copy, so picks of the 10th then the 3rd arrive as [3rd, 10th] while dates
        // keeps picking order; a single date is emitted alone.
        await ValueChanged.InvokeAsync(dates.OrderBy(q => q).ToList());
    }
}
