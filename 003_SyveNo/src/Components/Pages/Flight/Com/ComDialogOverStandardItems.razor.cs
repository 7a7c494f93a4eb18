/*
 * Shows a modal that lists over-standard items, each with its title and control method. A parent
 * holds a reference to this component and calls Show, which stores the list, opens the dialog and
 * calls StateHasChanged, because the call comes from outside this component's own event handling.
 * Dialog is two-way bound to MDialog through ValueChanged, and the close button also sets it to
 * false. Items starts as an empty list, so a render before any Show produces an empty list instead
 * of failing.
 */
using System.Collections.Generic;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Components.Pages.Flight.Com;

[Authorize]
public class ComDialogOverStandardItems : ComponentBase
{
    /// <summary>
    /// The items list replaces the previous one and is rendered on the next pass. A null list would
    /// make the foreach in BuildRenderTree throw.
    /// </summary>
    public void Show(List<DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem> items)
    {
        Dialog = true;
        Items = items;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MDialog>(0);
        builder.AddComponentParameter(1, "Scrollable", true);
        builder.AddComponentParameter(2, "Value", Dialog);
        // Keeps Dialog in step when MDialog reports a change in its open state. Without this, the
        // next render would pass the stale value back in.
        builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => Dialog = value));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<MCard>(5);
            dialog.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MCardTitle>(7);
                card.AddAttribute(8, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddMarkupContent(9, "超标内容");
                }));
                card.CloseComponent();
                card.AddMarkupContent(10, "\r\n             ");

                card.OpenComponent<MCardText>(11);
                card.AddAttribute(12, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(13, "<br>\r\n                  ");
                    text.OpenElement(14, "ul");
                    text.AddAttribute(15, "class", "overStandardTitle");
                    // Each item becomes one li holding its title, a space, and its Method value
                    // rendered as text.
                    foreach (var item in Items)
                    {
                        text.OpenElement(16, "li");
                        text.AddContent(17, item.OverStandardTitle);
                        text.AddContent(18, " ");
                        text.AddContent(19, item.Method);
                        text.CloseElement();
                    }
                    text.CloseElement();
                }));
                card.CloseComponent();
                card.AddMarkupContent(20, "\r\n             ");

                card.OpenComponent<MCardActions>(21);
                card.AddAttribute(22, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MSpacer>(23);
                    actions.CloseComponent();
                    actions.AddMarkupContent(24, "\r\n                    ");
                    actions.OpenComponent<MButton>(25);
                    actions.AddComponentParameter(26, "Color", "primary");
                    actions.AddComponentParameter(27, "Style", "display:inline-block;");
                    actions.AddComponentParameter(28, "Text", true);
                    // The callback is bound to this component, so setting Dialog to false triggers
                    // a re-render that closes the dialog.
                    actions.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Dialog = false; }));
                    actions.AddAttribute(30, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(31, "\r\n                         关闭\r\n                     ");
                    }));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This is the open state passed to MDialog.
    /// </summary>
    public bool Dialog { get; set; }

    [Inject] private Masa.Blazor.IPopupService _popSvc { get; set; }
    /// <summary>
    /// These items are rendered in order, and the list keeps the last one passed to Show.
    /// </summary>
    public List<DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem> Items { get; set; } = new();
}
