/*
 * Renders a bottom-sheet select whose options come from a config key-value lookup. On
 * initialization it fetches the entries for BasicConfigKey and turns each one into an option.
 * BuildRenderTree passes the parameters and options to SBottomSelect<string>. A pick comes back
 * through mValueChanged, which updates Value and then raises ValueChanged for two-way binding.
 */
namespace SyveNo.Components.Shared.Basic;

using ClientApi.Config;
using SyveNo.Components.Shared.Form;
using SyveNo.Models;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shares;

[Authorize]
public class SBasicConfigKVBottomSelect : ComponentBase
{
    [Inject]
    private BasicConfigApi _basicConfigApi { get; set; } = null!;
    [Inject] private IPopupService _popSvc { get; set; } = null!;


    /// <summary>
    /// Read only in OnInitializedAsync, so changing it later does not reload the options.
    /// </summary>
    [Parameter] public string BasicConfigKey { get; set; } = "";

    [Parameter] public string Label { get; set; } = "";
    [Parameter] public string Value { get; set; } = "";

    [Parameter] public string LabelWidth { get; set; } = "80px";
    [Parameter] public string Placeholder { get; set; } = "";

    [Parameter] public bool Required { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public bool Dense { get; set; } = false;


    /// <summary>
    /// Stays empty when the fetch fails or returns no Dto, so the select then shows no choices.
    /// </summary>
    public List<ModelSelectOption<string>> Options { get; set; } = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SBottomSelect<string>>(0);
        builder.AddAttribute(1, "Label", Label);
        builder.AddAttribute(2, "Value", Value);
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, mValueChanged));
        builder.AddAttribute(4, "Dense", (bool?)Dense);
        builder.AddAttribute(5, "Options", Options);
        builder.AddAttribute(6, "LabelWidth", LabelWidth);
        builder.AddAttribute(7, "Required", Required);
        builder.AddAttribute(8, "Placeholder", Placeholder);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        var res = await _basicConfigApi.GetBasicConfigKV(BasicConfigKey);
        if (res.Success && res.Dto is not null)
        {
            // Only each entry's Value is used, as both value and title, so duplicate values give
            // duplicate options.
            Options = res.Dto.Select(q => new ModelSelectOption<string>
            { Value = q.Value, Title = q.Value }).ToList() ?? [];
        }
    }
    
    private async Task mValueChanged(string v)
    {
        // Set locally first, so the next render shows the pick even when the parent does not bind
        // Value back.
        Value = v;
        await ValueChanged.InvokeAsync(Value);
    }

}
