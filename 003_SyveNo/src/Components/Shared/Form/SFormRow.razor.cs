/*
 * Lays out one labelled form row: a div holding a label cell and a box cell, with the caller's
 * ChildContent placed inside the box. The label always carries a leading star span, shown for
 * required fields and hidden otherwise, so the labels of required and optional rows keep the same
 * width and line up. Parameters only change classes and inline styles, and nothing here reacts to
 * input.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Masa.Blazor;
using Shares.Enums;
using SyveNo.Models;
using MiroNex.Basic;
using ClientApi;

namespace SyveNo.Components.Shared.Form
{

    [Authorize]
    public class SFormRow : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }
        [Parameter]
        public string label { get; set; } = "";
        [Parameter]
        public bool required { get; set; } = false;
        [Parameter]
        public bool? dense { get; set; } = false;
        [Parameter]
        public string labelWidth { get; set; } = "";

        [Parameter]
        public bool? gray { get; set; } = false;
        [Parameter]
        public int? labelIndent { get; set; } = 0;

        [Inject] IPopupService _popSvc { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A true dense adds the dense class, while false or null leaves only the base classes.
            builder.AddAttribute(1, "class", "SFormRow bb-1 " + (dense == true ? "dense" : ""));

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "mr-2");
            // This sets a minimum width rather than a fixed one, so a long label can still grow
            // wider than labelWidth.
            builder.AddAttribute(4, "style", labelWidth != null ? "min-width:" + labelWidth : "");
            if (required)
            {
                builder.AddMarkupContent(5, "<span class=\"star price mr-1\">*</span>");
            }
            else
            {
                // Hiding the star with visibility keeps its space, unlike display:none, and that
                // is what keeps the label text aligned with required rows.
                builder.AddMarkupContent(6, "<span class=\"star price mr-1\" style=\"visibility:hidden;\">*</span>");
            }

            builder.OpenElement(7, "span");
            // labelIndent is taken as pixels, so 10 yields text-indent:10px; a gray value of true
            // also appends a light grey colour.
            builder.AddAttribute(8, "style", "text-indent:" + labelIndent + "px;" + (gray == true ? "color:#aaa;" : ""));
            builder.AddContent(9, label);
            builder.AddContent(10, " :");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(11, "\r\n  ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "box");
            builder.AddContent(14, ChildContent);
            builder.CloseElement();

            builder.CloseElement();
        }

    }

}
