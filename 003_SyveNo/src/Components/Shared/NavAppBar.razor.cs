/*
 * Renders a card holding an app bar over a scrollable sheet, built by hand with RenderTreeBuilder
 * instead of markup. The app bar shrinks on scroll because its ScrollTarget selector points at the
 * sheet's Id. The sheet is made to scroll by placing a 1000px-tall container inside a sheet capped
 * at 600px. The three icon buttons share RenderIconButton, which takes a starting sequence number
 * and uses three consecutive ones.
 */
using System.Collections.Generic;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared;

[Authorize]
public class NavAppBar : ComponentBase
{
    [Inject] private IPopupService _popSvc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MCard>(0);
        builder.AddAttribute(1, "Class", "overflow-hidden");
        // Each RenderFragment lambda gets its own builder, so sequence numbers restart at 0 inside
        // it and only need to be unique and stable within that fragment.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MAppBar>(0);
            card.AddAttribute(1, "Absolute", true);
            card.AddAttribute(2, "Color", "#fcb69f");
            card.AddAttribute(3, "Dark", true);
            card.AddAttribute(4, "ShrinkOnScroll", true);
            card.AddAttribute(5, "Src", "https://picsum.photos/1920/1080?random");
            card.AddAttribute(6, "ScrollTarget", "#scrolling-techniques-5");
            // The app bar supplies its own attribute dictionary as the context. Spreading it onto
            // MImage after the gradient forwards whatever image attributes the bar provides.
            card.AddAttribute(7, "ImgContent", (RenderFragment<Dictionary<string, object>>)(context => img =>
            {
                img.OpenComponent<MImage>(0);
                img.AddAttribute(1, "Gradient", "to top right, rgba(19,84,122,.5), rgba(128,208,199,.8)");
                img.AddMultipleAttributes(2, context);
                img.CloseComponent();
            }));
            card.AddAttribute(8, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MAppBarNavIcon>(0);
                bar.CloseComponent();
                bar.OpenComponent<MAppBarTitle>(1);
                bar.AddAttribute(2, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Title")));
                bar.CloseComponent();
                bar.OpenComponent<MSpacer>(3);
                bar.CloseComponent();
                // Each call uses sequence, sequence+1 and sequence+2. Starting at 4, 7 and 10
                // gives the ranges 4–6, 7–9 and 10–12 with no overlap, so another button would
                // have to start at 13 or later.
                RenderIconButton(bar, 4, "mdi-magnify");
                RenderIconButton(bar, 7, "mdi-heart");
                RenderIconButton(bar, 10, "mdi-dots-vertical");
            }));
            card.CloseComponent();

            card.OpenComponent<MSheet>(9);
            card.AddAttribute(10, "Class", "overflow-y-auto");
            card.AddAttribute(11, "Color", "white");
            card.AddAttribute(12, "Elevation", (StringNumber)1);
            card.AddAttribute(13, "MaxHeight", (StringNumber)600);
            // Must stay equal to the app bar's ScrollTarget selector without the leading '#', or
            // the bar stops reacting to this sheet's scrolling.
            card.AddAttribute(14, "Id", "scrolling-techniques-5");
            card.AddAttribute(15, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenComponent<MContainer>(0);
                sheet.AddAttribute(1, "Style", "height: 1000px;");
                sheet.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderIconButton(RenderTreeBuilder builder, int sequence, string icon)
    {
        builder.OpenComponent<MButton>(sequence);
        builder.AddAttribute(sequence + 1, "Icon", true);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MIcon>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, icon)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
