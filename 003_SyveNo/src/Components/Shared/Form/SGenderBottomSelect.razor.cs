/*
 * Presents a gender picker by handing a fixed two-item option list to the generic SBottomSelect
 * component and passing its selections back to the parent. OnParametersSet rebuilds the list
 * before each render, and BuildRenderTree then passes label, layout, options and the current value
 * straight through. The component keeps no selection of its own. The chosen value reaches the
 * parent only through valueChanged, and what is shown comes from the value parameter on the next
 * render.
 */
using MiroNex.Basic;
using SyveNo.Models;
using Microsoft.AspNetCore.Authorization;
using Masa.Blazor;

using ClientApi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shares.Enums;
using Shares.Models;


namespace SyveNo.Components.Shared.Form
{
    [Authorize]
    public class SGenderBottomSelect : ComponentBase
    {
        [Parameter]
        public bool required { get; set; } = false;
        [Parameter]
        public string label { get; set; } = "";
        [Parameter]
        public string labelWidth { get; set; } = "";
        [Parameter]
        public string placeholder { get; set; } = "";
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public EnumGenderType value { get; set; }
        [Parameter]
        public EventCallback<EnumGenderType> valueChanged { get; set; }

        /// <summary>
        /// This list is passed to SBottomSelect as the same object, and its contents are replaced
        /// on every parameter update.
        /// </summary>
        public List<ModelSelectOption<EnumGenderType>> options { get; set; } = new();

        [Inject] RegionApi _regionApi { get; set; } = default!;
        [Inject] IPopupService _popSvc { get; set; } = default!;
        protected override void OnParametersSet()
        {
            // Clearing first keeps the list at exactly two entries, because this runs on every
            // parameter set rather than once.
            options.Clear();
            options.Add(new()
            {
                Title = "男",
                SubTitle = "Male",
                Value = EnumGenderType.男,
                Icon = "mdi-gender-male"
            });

            options.Add(new()
            {
                Title = "女",
                SubTitle = "Female",
                Value = EnumGenderType.女,
                Icon = "mdi-gender-female"
            });


        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SBottomSelect<EnumGenderType>>(0);
            builder.AddComponentParameter(1, "label", label);
            builder.AddComponentParameter(2, "labelWidth", labelWidth);
            builder.AddComponentParameter(3, "placeholder", placeholder);
            builder.AddComponentParameter(4, "required", required);
            builder.AddComponentParameter(5, "options", options);
            builder.AddComponentParameter(6, "value", value);
            // The parent's callback is wrapped with this component as receiver, so the selection
            // is forwarded unchanged and this component re-renders after it.
            builder.AddComponentParameter(7, "valueChanged",
                EventCallback.Factory.Create<EnumGenderType>(this, v => valueChanged.InvokeAsync(v)));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, ChildContent)));
            builder.CloseComponent();
        }
    }
}
