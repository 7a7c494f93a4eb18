/*
 * Renders the train-order page in code as a dark, prominent app bar above a scrollable sheet of
 * placeholder lines. The bar holds a back button, a title, three action icon buttons and a
 * three-tab extension row. The bar shrinks as the sheet scrolls because its ScrollTarget selector
 * matches the sheet's Id. Two static helpers emit the repeated button and tab subtrees into
 * whatever builder they are given, numbering frames from the caller's base sequence.
 */
using System.Collections.Generic;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Pages.Train
{
    [Authorize]
    [Route("/orderTrain")]
    public class OrderTrain : ComponentBase
    {
        /// <summary>
        /// Dependency injection sets this after construction, so the null-forgiving initializer
        /// only silences the nullable warning.
        /// </summary>
        [Inject] private IPopupService _popSvc { get; set; } = null!;

        /// <summary>
        /// Sequence numbers stay fixed per position so the renderer can match frames across
        /// renders. Each nested RenderFragment starts its own numbering from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MAppBar>(0);
            builder.AddAttribute(1, "App", true);
            builder.AddAttribute(2, "Color", "#003a8f");
            builder.AddAttribute(3, "Dark", true);
            builder.AddAttribute(4, "ShrinkOnScroll", true);
            builder.AddAttribute(5, "Elevation", (StringNumber)0);
            builder.AddAttribute(6, "Prominent", true);
            // This selector must match the Id set on the MSheet below, or the bar has no element
            // to watch while scrolling.
            builder.AddAttribute(7, "ScrollTarget", "#scrolling-sheet-3");
            // The app bar passes in the attribute dictionary for its background image. Splatting
            // it onto MImage keeps those settings and adds the gradient overlay.
            builder.AddAttribute(8, "ImgContent", (RenderFragment<Dictionary<string, object>>)(attributes => image =>
            {
                image.OpenComponent<MImage>(0);
                image.AddAttribute(1, "Gradient", "to top right, rgba(100,115,201,.7), rgba(25,32,72,.7)");
                image.AddMultipleAttributes(2, attributes);
                image.CloseComponent();
            }));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(bar =>
            {
                // Only this button gets an Href. Button bases are 0, 20, 40 and 60 because each
                // helper call can use base through base+3, which leaves 10, 30 and 50 free for the
                // whitespace markup.
                AddIconButton(bar, 0, "mdi-chevron-left", "/order-entrance");
                bar.AddMarkupContent(10, "\r\n            ");
                bar.OpenComponent<MAppBarTitle>(11);
                bar.AddAttribute(12, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(0, "火车票订单")));
                bar.CloseComponent();
                bar.AddMarkupContent(13, "\r\n            ");
                bar.OpenComponent<MSpacer>(14);
                bar.CloseComponent();
                bar.AddMarkupContent(15, "\r\n\r\n            ");
                AddIconButton(bar, 20, "mdi-magnify");
                bar.AddMarkupContent(30, "\r\n            ");
                AddIconButton(bar, 40, "mdi-heart");
                bar.AddMarkupContent(50, "\r\n            ");
                AddIconButton(bar, 60, "mdi-dots-vertical");
            }));
            builder.AddAttribute(10, "ExtensionContent", (RenderFragment)(extension =>
            {
                extension.OpenComponent<MTabs>(0);
                extension.AddAttribute(1, "AlignWithTitle", true);
                extension.AddAttribute(2, "ChildContent", (RenderFragment)(tabs =>
                {
                    // Each AddTab call uses its base and base+1, so bases 20 apart never collide
                    // with the markup at 10 and 30.
                    AddTab(tabs, 0, "正常订单");
                    tabs.AddMarkupContent(10, "\r\n                ");
                    AddTab(tabs, 20, "改签订单");
                    tabs.AddMarkupContent(30, "\r\n                ");
                    AddTab(tabs, 40, "退票订单");
                }));
                extension.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n");
            builder.OpenComponent<MSheet>(12);
            // The overflow-y-auto class makes the sheet the scrolling element that the app bar's
            // ScrollTarget refers to.
            builder.AddAttribute(13, "Class", "overflow-y-auto");
            builder.AddAttribute(14, "Height", (StringNumber)600);
            builder.AddAttribute(15, "Style", "height:calc(100vh);");
            builder.AddAttribute(16, "Id", "scrolling-sheet-3");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenComponent<MContainer>(0);
                // The tall container and top margin give the sheet enough content to scroll, so
                // the shrink effect can take place.
                sheet.AddAttribute(1, "Style", "height: 1000px;margin-top:250px");
                sheet.AddAttribute(2, "ChildContent", (RenderFragment)(container => container.AddMarkupContent(0,
                    "\r\n            1<br>\r\n             2<br>\r\n             3<br>\r\n             4<br> \r\n             5<br>\r\n             6<br>\r\n             7<br>\r\n             8<br>\r\n             9<br>\r\n             10<br>\r\n             11\r\n        ")));
                sheet.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Example: the search button is called with base 20. It opens MButton at 20, sets Icon at
        /// 21, skips 22 because it has no href, and sets content at 23.
        /// </summary>
        private static void AddIconButton(RenderTreeBuilder builder, int sequence, string icon, string? href = null)
        {
            builder.OpenComponent<MButton>(sequence);
            builder.AddAttribute(sequence + 1, "Icon", true);
            // Sequence numbers only need to be increasing and stable, so leaving 22 unused when no
            // link is given is allowed.
            if (href != null)
            {
                builder.AddAttribute(sequence + 2, "Href", href);
            }
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MIcon>(0);
                // AddContent writes the icon name as encoded text content.
                content.AddAttribute(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, icon)));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void AddTab(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.OpenComponent<MTab>(sequence);
            // Unlike the icon name, the tab title is inserted as raw markup rather than encoded
            // text.
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0, title)));
            builder.CloseComponent();
        }
    }
}
