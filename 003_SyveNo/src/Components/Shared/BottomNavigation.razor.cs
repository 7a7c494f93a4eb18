/*
 * Draws the app's footer, which holds a bottom navigation bar with three buttons built from a
 * fixed table. Each button carries its table position as its Value. Both the bar's selection and
 * the active class are compared against the index parameter, so the parent marks the current tab
 * by passing that position. A click navigates to the button's address through NavigationManager.
 */
using Masa.Blazor;
using BlazorComponent;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SyveNo.Components.Shared;

/// <summary>
/// The app's bottom bar: 首页, 订单 and 我的; index marks the current page's tab.
/// </summary>
[Authorize]
public class BottomNavigation : ComponentBase
{
    /// <summary>
    /// Order matters here: a tab's position in this table is the index value that selects it, so
    /// index 2 marks 我的.
    /// </summary>
    private static readonly (string Text, string Icon, string Href)[] s_items =
    [
        ("首页", "mdi-home", "/"),
        ("订单", "mdi-order-bool-ascending", "/order-entrance"),
        ("我的", "mdi-account", "/me"),
    ];

    [Parameter]
    public StringNumber index { get; set; } = 0;

    [Inject] private NavigationManager _navManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MFooter>(0);
        builder.AddAttribute(1, "app", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenComponent<MBottomNavigation>(3);
            footer.AddAttribute(4, "Color", "#003a8f");
            footer.AddAttribute(5, "Grow", true);
            footer.AddAttribute(6, "App", true);
            // The bar selects the button whose Value equals index.
            footer.AddAttribute(7, "Value", index);
            footer.AddAttribute(8, "ChildContent", (RenderFragment)(nav =>
            {
                for (int i = 0; i < s_items.Length; i++)
                {
                    // item is declared inside the loop, so each click handler captures its own
                    // entry rather than the last one.
                    var item = s_items[i];
                    nav.OpenComponent<MButton>(9);
                    // All three buttons reuse sequence numbers 9 to 18, so this key (the item's
                    // address) is what lets the renderer tell them apart.
                    nav.SetKey(item.Href);
                    // Navigates by the relative address, the form the pages' location-changing filters let through
                    // (a followed link arrives there as an absolute address and is refused).
                    nav.AddAttribute(10, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _navManager.NavigateTo(item.Href)));
                    nav.AddAttribute(11, "Value", (StringNumber)i);
                    // With index 1, only the second button (订单) gets m-btn--active, because the
                    // comparison is made for each i.
                    nav.AddAttribute(12, "Class", index == (StringNumber)i ? "m-btn--active" : "");
                    nav.AddAttribute(13, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenElement(14, "span");
                        button.AddContent(15, item.Text);
                        button.CloseElement();
                        button.OpenComponent<MIcon>(16);
                        button.AddAttribute(17, "ChildContent", (RenderFragment)(icon => icon.AddContent(18, item.Icon)));
                        button.CloseComponent();
                    }));
                    nav.CloseComponent();
                }
            }));
            footer.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
