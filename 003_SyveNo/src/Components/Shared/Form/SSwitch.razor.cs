/*
 * Renders a labelled form row with a clickable toggle icon for any value type, and treats the row
 * as on only when value equals trueValue. Clicking the icon calls mSwitch. It picks the next
 * value, stores it in the component and reports it through valueChanged, so a parent can bind to
 * value. The required flag only adds a star marker in front of the label text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Masa.Blazor;

namespace SyveNo.Components.Shared.Form;


#region 开关组件
[Authorize]
public class SSwitch<T> : ComponentBase
{
    [Parameter] public T? value { get; set; }
    [Parameter] public T trueValue { get; set; }
    [Parameter] public T falseValue { get; set; }
    [Parameter] public EventCallback<T?> valueChanged { get; set; }
    [Parameter] public string label { get; set; } = "";
    [Parameter] public string labelWidth { get; set; } = "";
    [Parameter] public string placeholder { get; set; } = "";
    [Parameter] public bool required { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "SFormRow bb-1");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "mr-5");
        // Any non-null labelWidth, including the default empty string, yields a style of "width:"
        // followed by that text.
        builder.AddAttribute(4, "style", labelWidth != null ? "width:" + labelWidth : "");
        if (required)
        {
            builder.AddMarkupContent(5, "<span class=\"price mr-1\">*</span>");
        }
        builder.AddContent(6, label);
        builder.AddMarkupContent(7, " :\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n  <div class=\"text\"></div>");
        // Uses Equals on the current value, so null, falseValue or any other value all fall to the
        // off icon; only the on icon is given a colour.
        if (value != null && value.Equals(trueValue))
        {
            builder.OpenComponent<MIcon>(9);
            builder.AddComponentParameter(10, "Color", "#003a8f");
            builder.AddComponentParameter(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mSwitch));
            builder.AddComponentParameter(12, "XLarge", true);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, "mdi-toggle-switch")));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MIcon>(15);
            builder.AddComponentParameter(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mSwitch));
            builder.AddComponentParameter(17, "XLarge", true);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "mdi-toggle-switch-off-outline")));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    #region 根据值进行更换
    /// <summary>
    /// Cycles the value: null goes to trueValue, a value equal to trueValue goes to falseValue, and
    /// anything else goes to trueValue. Example with int, trueValue 1 and falseValue 0: 0 becomes
    /// 1, 1 becomes 0, and 7 becomes 1.
    /// </summary>
    private void mSwitch()
    {
        if (value != null)
        {
            if (value.Equals(trueValue))
            {
                value = falseValue;
            }
            else
            {
                value = trueValue;
            }
        }
        else
        {
            value = trueValue;
        }

        // The field is set before notifying, so the rerender after the click shows the new icon
        // even if the parent does not pass the value back; the returned task is not awaited.
        valueChanged.InvokeAsync(value);
    }
    #endregion

    #region 组件
    [Inject] private IPopupService _popSvc { get; set; }
    #endregion
}
#endregion
