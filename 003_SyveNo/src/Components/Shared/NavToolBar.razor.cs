/*
 * Renders a dark toolbar with a title and a menu that lets the user change the toolbar's color at
 * run time. The current color lives in the _color field, which the toolbar's Color attribute reads
 * on every render. Clicking a menu item writes that item's color into the field. Each click
 * handler is created with this component as its receiver, so the component re-renders after the
 * click and the toolbar picks up the new color.
 */
using System.Collections.Generic;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SyveNo.Components.Shared;

[Authorize]
public class NavToolBar : ComponentBase
{
    [Inject] private IPopupService _popSvc { get; set; }
    /// <summary>
    /// Initial toolbar color; no menu entry sets this exact value again.
    /// </summary>
    string _color = "purple darken-3";
    /// <summary>
    /// Each pair is (label shown in the menu, color applied to the toolbar). For example, choosing
    /// "pink" sets the color to "purple darken-1".
    /// </summary>
    List<(string,string)> _colors = new List<(string, string)>
    {
      ("pink" , "purple darken-1"),
      ("indigo" , "indigo"),
      ("teal" , "teal"),
      ("deep-purple" , "deep-purple darken-1"),
      ("yellow", "yellow darken-4"),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MToolbar>(0);
        builder.AddAttribute(1, "MaxHeight", (StringNumber)64);
        builder.AddAttribute(2, "Color", _color);
        builder.AddAttribute(3, "Dark", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<MAppBarNavIcon>(0);
            toolbar.CloseComponent();
            toolbar.OpenComponent<MSpacer>(1);
            toolbar.CloseComponent();
            toolbar.AddContent(2, "Timeline");
            toolbar.OpenComponent<MSpacer>(3);
            toolbar.CloseComponent();

            toolbar.OpenComponent<MMenu>(4);
            toolbar.AddAttribute(5, "Left", true);
            toolbar.AddAttribute(6, "OffsetY", true);
            toolbar.AddAttribute(7, "Transition", "slide-x-transition");
            toolbar.AddAttribute(8, "Bottom", true);
            toolbar.AddAttribute(9, "ActivatorContent", (RenderFragment<ActivatorProps>)(context => activator =>
            {
                activator.OpenComponent<MButton>(0);
                activator.AddAttribute(1, "Icon", true);
                // Spreading the menu's activator attributes onto the button attaches what the menu
                // needs on its activator, which is how clicking the button opens the list.
                activator.AddMultipleAttributes(2, context.Attrs);
                activator.AddAttribute(3, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MIcon>(0);
                    button.AddAttribute(1, "ChildContent", (RenderFragment)(icon => icon.AddContent(0, "mdi-dots-vertical")));
                    button.CloseComponent();
                }));
                activator.CloseComponent();
            }));
            toolbar.AddAttribute(10, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<MList>(0);
                menu.AddAttribute(1, "ChildContent", (RenderFragment)(list =>
                {
                    foreach (var item in _colors)
                    {
                        list.OpenComponent<MListItem>(0);
                        // The foreach variable is a fresh copy on each iteration, so each lambda
                        // keeps its own tuple rather than the last one. Every item reuses
                        // sequences 0–2 because the loop emits the same structure each time.
                        list.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _color = item.Item2));
                        list.AddAttribute(2, "ChildContent", (RenderFragment)(listItem =>
                        {
                            listItem.OpenComponent<MListItemTitle>(0);
                            listItem.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, item.Item1)));
                            listItem.CloseComponent();
                        }));
                        list.CloseComponent();
                    }
                }));
                menu.CloseComponent();
            }));
            toolbar.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
