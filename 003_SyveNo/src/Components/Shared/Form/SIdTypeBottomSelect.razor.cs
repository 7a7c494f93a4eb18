/*
 * Presents a picker for the type of ID document, either identity card or passport, by feeding a
 * fixed two-item option list to SBottomSelect<EnumIDType>. The user's choice goes back to the
 * parent through valueChanged. The list is rebuilt in OnParametersSet before each render, and
 * BuildRenderTree then passes the label, layout values, options and current value through
 * unchanged, following the same structure as SGenderBottomSelect.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shares.Enums;
using SyveNo.Models;


namespace SyveNo.Components.Shared.Form
{
    [Authorize]
    public class SIdTypeBottomSelect : ComponentBase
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

        /// <summary>
        /// Because this is not nullable, an unset value is default(EnumIDType) rather than an empty
        /// selection.
        /// </summary>
        [Parameter]
        public EnumIDType value { get; set; }
        [Parameter]
        public EventCallback<EnumIDType> valueChanged { get; set; }

        public List<ModelSelectOption<EnumIDType>> options { get; set; } = new();
        [Inject] IPopupService _popSvc { get; set; } = default!;


        protected override void OnParametersSet()
        {
            // Clearing first stops the list from growing by two items on every parameter update.
            options.Clear();
            options.Add(new()
            {
                Title = "身份证",
                SubTitle = "",
                Value = EnumIDType.身份证,
                Icon = "mdi-card-account-details"
            });
            options.Add(new()
            {
                Title = "护照",
                SubTitle = "",
                Value = EnumIDType.护照,
                Icon = "mdi-passport"
            });

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SBottomSelect<EnumIDType>>(0);
            builder.AddComponentParameter(1, "label", label);
            builder.AddComponentParameter(2, "labelWidth", labelWidth);
            builder.AddComponentParameter(3, "placeholder", placeholder);
            builder.AddComponentParameter(4, "required", required);
            builder.AddComponentParameter(5, "options", options);
            builder.AddComponentParameter(6, "value", value);
            builder.AddComponentParameter(7, "valueChanged",
                EventCallback.Factory.Create<EnumIDType>(this, v => valueChanged.InvokeAsync(v)));
            // The parent's ChildContent is wrapped in a new fragment and handed on as the
            // ChildContent of SBottomSelect.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, ChildContent)));
            builder.CloseComponent();
        }
    }
}
