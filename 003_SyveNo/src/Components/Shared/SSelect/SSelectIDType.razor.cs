/*
 * Shows the chosen ID type as text that opens a bottom sheet listing the available types, each
 * with an icon. The sheet's open state is the private sheet field, bound two ways to the bottom
 * sheet through Value and ValueChanged. Picking a tile goes through mChange, which stores the
 * choice locally, reports it to the parent and then closes the sheet.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SyveNo.Components.Shared.SSelect;

[Authorize]
public class SSelectIDType : ComponentBase
{
    [Inject] private IPopupService _popSvc { get; set; }

    /// <summary>
    /// The default matches the name of the first entry in tiles.
    /// </summary>
    [Parameter] public string Value { get; set; } = "身份证";
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MBottomSheet>(0);
        builder.AddAttribute(1, "Value", sheet);
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => sheet = v));
        builder.AddAttribute(3, "ActivatorContent", (RenderFragment<ActivatorProps>)(idTypeContext => activator =>
        {
            activator.OpenElement(0, "div");
            activator.AddAttribute(1, "class", "text");
            activator.AddMultipleAttributes(2, idTypeContext.Attrs);
            // Falls back to a placeholder when the parent passes null.
            activator.AddContent(3, Value ?? "请选择");
            activator.CloseElement();
        }));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MList>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenComponent<MSubheader>(0);
                list.AddAttribute(1, "ChildContent", (RenderFragment)(header => header.AddMarkupContent(0, "请选择证件类型")));
                list.CloseComponent();

                list.OpenComponent<MListItemGroup>(2);
                list.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
                {
                    // Each tile is (icon name, type name). The icon goes into the list's icon
                    // slot, and the type name is both the visible title and the value passed to
                    // mChange.
                    foreach (var tile in tiles)
                    {
                        group.OpenComponent<MListItem>(0);
                        group.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => mChange(tile.Item2)));
                        group.AddAttribute(2, "ChildContent", (RenderFragment)(listItem =>
                        {
                            listItem.OpenComponent<MListItemIcon>(0);
                            listItem.AddAttribute(1, "ChildContent", (RenderFragment)(iconSlot =>
                            {
                                iconSlot.OpenComponent<MIcon>(0);
                                iconSlot.AddAttribute(1, "ChildContent", (RenderFragment)(icon => icon.AddContent(0, tile.Item1)));
                                iconSlot.CloseComponent();
                            }));
                            listItem.CloseComponent();

                            listItem.OpenComponent<MListItemTitle>(2);
                            listItem.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(0, tile.Item2)));
                            listItem.CloseComponent();
                        }));
                        group.CloseComponent();
                    }
                }));
                list.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task mChange(string v)
    {
        // Assigning Value here lets the activator show the new choice on the next render, until
        // the parent next supplies the parameter.
        Value = v;
        await ValueChanged.InvokeAsync(this.Value);
        // The sheet closes only after the parent's callback has completed. Because the click
        // handler's receiver is this component, it re-renders afterwards and the bottom sheet
        // picks up the false value.
        sheet = false;
    }

    /// <summary>
    /// Shared by all instances; adding a pair here adds a tile to every sheet.
    /// </summary>
    private static readonly List<(string, string)> tiles = new List<(string, string)>
	{
		("mdi-card-account-details", "身份证"),
		("mdi-passport", "护照")
	};

    private bool sheet;
}
