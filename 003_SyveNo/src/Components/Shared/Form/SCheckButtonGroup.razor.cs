/*
 * Lays out a grid of toggle buttons, one per entry in Options, and keeps the caller's list of
 * selected strings in step with clicks. Each dictionary key is the button text, and its value is
 * what gets stored in Value. Clicking goes through mCheck, which edits the same list instance the
 * parent passed in and then raises ValueChanged with it.
 */
using SyveNo.Models;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace SyveNo.Components.Shared.Form
{
    [Authorize]

    public class SCheckButtonGroup : ComponentBase
    {
        [Inject] private IPopupService _popSvc { get; set; }

        [Parameter] public List<string> Value { get; set; } 
        [Parameter] public EventCallback<List<string>> ValueChanged { get; set; }

        /// <summary>
        /// Passed to each MCol as its column span, so on the 12-column grid a Cols of 4 puts three
        /// buttons per row.
        /// </summary>
        [Parameter] public int Cols { get; set; }
        [Parameter] public Dictionary<string,string> Options { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MRow>(2);
                container.AddComponentParameter(3, "Dense", true);
                container.AddAttribute(4, "ChildContent", (RenderFragment)(row =>
                {
                    if (Options != null)
                    {
                        foreach (var option in Options)
                        {
                            row.OpenComponent<MCol>(5);
                            row.AddComponentParameter(6, "Cols", (BlazorComponent.StringNumber)Cols);
                            row.AddAttribute(7, "ChildContent", (RenderFragment)(col =>
                            {
                                col.OpenElement(8, "div");
                                col.AddAttribute(9, "class", "OneCheckButtonBox");
                                col.OpenElement(10, "div");
                                // A button gets the checked class when its option value is in
                                // Value; a null Value marks none as checked.
                                col.AddAttribute(11, "class", "OneCheckButton " + ((Value?.Contains(option.Value) ?? false) ? "checked" : ""));
                                col.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { mCheck(option.Value); }));
                                col.AddContent(13, option.Key);
                                col.CloseElement();
                                col.CloseElement();
                            }));
                            row.CloseComponent();
                        }
                    }
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Toggles membership: a present value is removed and an absent one appended, so clicks
        /// never create duplicates. When Value is null, neither branch changes anything and
        /// ValueChanged still fires with null. The callback task is not awaited.
        /// </summary>
        private void mCheck(string value) {
            if (Value?.Contains(value) ?? false) {
                Value.Remove(value);
            }
            else
            {
                Value?.Add(value);
            }
            ValueChanged.InvokeAsync(Value);

        }


}
}
