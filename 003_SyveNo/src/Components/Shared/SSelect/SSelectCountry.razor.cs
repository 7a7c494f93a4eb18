/*
 * Wraps a standard InputSelect with a fixed set of country options and passes each new selection
 * up through ValueChanged, so a parent can bind it two ways.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared.SSelect;

[Authorize]
public class SSelectCountry : ComponentBase
{
    [Inject] private IPopupService _popSvc { get; set; }

    /// <summary>
    /// Defaults to "CN", the value of one of the options, so that option appears selected when no
    /// value is passed.
    /// </summary>
    [Parameter] public string Value { get; set; } = "CN";

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InputSelect<string>>(0);
        builder.AddAttribute(1, "ValueChanged", EventCallback.Factory.Create<string>(this, s => mChange(s)));
        builder.AddAttribute(2, "Value", Value);
        // InputSelect uses this expression to identify the bound field; it points at this
        // component's own Value.
        builder.AddAttribute(3, "ValueExpression", (Expression<Func<string>>)(() => Value));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(options =>
        {
            options.AddMarkupContent(0, "<option value>请选择</option>");
            options.AddMarkupContent(1, "<option value=\"CN\">中国</option>");
            options.AddMarkupContent(2, "<option value=\"US\">美国</option>");
            options.AddMarkupContent(3, "<option value=\"DG\">德国</option>");
            options.AddMarkupContent(4, "<option value=\"FG\">法国</option>");
        }));
        builder.CloseComponent();
    }

    private async Task mChange(string s)
    {
        // The parent's handler completes before the console line runs. Value is not assigned here,
        // so the new value must come back from the parent as a parameter.
        await ValueChanged.InvokeAsync(s);
        Console.WriteLine(this.Value);
    }
}
