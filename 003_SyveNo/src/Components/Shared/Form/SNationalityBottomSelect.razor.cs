/*
 * Shows a bottom-sheet country picker by rendering SBottomSelect<string?> with this component's
 * label, layout and required settings, and passes each selection on to valueChanged. On
 * initialization it fetches the country list from RegionApi. It turns each country into an option
 * whose Value is its Id, then looks up the display title of the current value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Masa.Blazor.Presets;
using Masa.Blazor;
using MiroNex.Basic;
using SyveNo.Models;
using Shares.Dtos.DM;

namespace SyveNo.Components.Shared.Form;

#region 底部点击选择组件
[Authorize]
public class SNationalityBottomSelect : ComponentBase
{

    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? value { get; set; }
    [Parameter] public EventCallback<string?> valueChanged { get; set; }
    [Parameter] public string label { get; set; } = "";
    [Parameter] public string labelWidth { get; set; } = "";
    [Parameter] public string placeholder { get; set; } = "";
    [Parameter] public bool required { get; set; } = false;


    #region 组件
    [Inject] RegionApi _regionApi { get; set; }
    [Inject] private IPopupService _popSvc { get; set; }
    #endregion
    public List<ModelSelectOption<string?>> options = new();
    public string key { get; set; } = "";

    /// <summary>
    /// Options are passed by reference at each render. The first render shows an empty list, and
    /// the list built after the awaited fetch reaches SBottomSelect on the rerender that follows
    /// OnInitializedAsync.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SBottomSelect<string?>>(0);
        builder.AddComponentParameter(1, "label", label);
        builder.AddComponentParameter(2, "labelWidth", labelWidth);
        builder.AddComponentParameter(3, "placeholder", placeholder);
        builder.AddComponentParameter(4, "required", required);
        builder.AddComponentParameter(5, "options", options);
        builder.AddComponentParameter(6, "value", value);
        // Wraps the parent's callback so the selected Id goes straight back out; this component
        // never stores the new value itself.
        builder.AddComponentParameter(7, "valueChanged",
            EventCallback.Factory.Create<string?>(this, e => valueChanged.InvokeAsync(e)));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, ChildContent)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // If the call does not succeed, options stays an empty list and key keeps its default.
        var res = await _regionApi.GetCountryList();
        if (res.Success)
        {
            options = res.Dto.Select(q => new ModelSelectOption<string?>()
            {
                SubTitle = q.EnglishName,
                Title = q.Name,
                Value = q.Id
            }).ToList();
            // 查询key
            if (value != null)
            {
                // The first option whose Id equals value supplies key from its Name; a value
                // matching no Id leaves key empty.
                key = options.Where(q => q.Value == value).FirstOrDefault()?.Title ?? "";
            }
        }
    }
}
#endregion
