/*
 * Renders a hotel order screen: an app bar holds a back link, a title, a button wired to
 * PhoneHelper.Call and two tabs, and below it sits a scrolling list fed by infinite scroll. The
 * list shows _items. MInfiniteScroll calls OnLoad whenever it wants more, and OnLoad awaits
 * MockRequest, sets the load status and appends the rows. MockRequest keeps fake paging state in
 * _count and _mockError, so a session yields three batches of ten with one injected failure
 * between the first and second. The scroll's Parent comes from the captured MMain reference, which
 * does not exist yet during the first render.
 */
using BlazorComponent;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using OneOf;

namespace SyveNo.Components.Pages.Hotel;

[Authorize]
[Route("/orderHotel")]
public class OrderHotel : ComponentBase
{
    /// <summary>
    /// Set by the reference capture on MMain, and still null while the first render tree is being
    /// built.
    /// </summary>
    MMain _main;
    List<string> _items = new();
    /// <summary>
    /// Counts batches returned so far; once it reaches 3, MockRequest returns an empty list.
    /// </summary>
    int _count;

    [Inject]
    IPopupService _popSvc { get; set; }

    /// <summary>
    /// Set by the single injected failure, so the retry after it succeeds.
    /// </summary>
    bool _mockError;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MAppBar>(0);
        builder.AddComponentParameter(1, "Color", "#003a8f");
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "Dark", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(bar =>
        {
            bar.OpenComponent<MButton>(5);
            bar.AddComponentParameter(6, "Icon", true);
            bar.AddComponentParameter(7, "Href", "/order-entrance");
            bar.AddAttribute(8, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MIcon>(9);
                button.AddAttribute(10, "ChildContent", (RenderFragment)(icon => icon.AddContent(11, "mdi-chevron-left")));
                button.CloseComponent();
            }));
            bar.CloseComponent();

            bar.OpenComponent<MAppBarTitle>(13);
            bar.AddAttribute(14, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(15, "酒店订单")));
            bar.CloseComponent();

            bar.OpenComponent<MSpacer>(17);
            bar.CloseComponent();

            bar.OpenComponent<MButton>(19);
            bar.AddComponentParameter(20, "Icon", true);
            bar.AddComponentParameter(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PhoneHelper.Call));
            bar.AddAttribute(22, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MIcon>(23);
                button.AddAttribute(24, "ChildContent", (RenderFragment)(icon => icon.AddContent(25, "mdi-filter-multiple-outline")));
                button.CloseComponent();
            }));
            bar.CloseComponent();
        }));
        builder.AddAttribute(26, "ExtensionContent", (RenderFragment)(extension =>
        {
            extension.OpenComponent<MTabs>(27);
            extension.AddComponentParameter(28, "AlignWithTitle", true);
            extension.AddAttribute(29, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MTab>(30);
                tabs.AddAttribute(31, "ChildContent", (RenderFragment)(tab => tab.AddMarkupContent(32, "酒店订单")));
                tabs.CloseComponent();

                tabs.OpenComponent<MTab>(34);
                tabs.AddAttribute(35, "ChildContent", (RenderFragment)(tab => tab.AddMarkupContent(36, "酒店退单单")));
                tabs.CloseComponent();
            }));
            extension.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MMain>(38);
        // The main area scrolls on its own within a fixed height below the app bar, and both the
        // list and MInfiniteScroll sit in that scroll region.
        builder.AddComponentParameter(39, "Style", "height:calc(100vh - 96px); overflow-y:scroll;");
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(main =>
        {
            main.OpenComponent<MList>(41);
            main.AddAttribute(42, "ChildContent", (RenderFragment)(list =>
            {
                // Each foreach iteration has its own item variable, so every row's fragment shows
                // its own string.
                foreach (var item in _items)
                {
                    list.OpenComponent<MListItem>(43);
                    list.AddAttribute(44, "ChildContent", (RenderFragment)(listItem =>
                    {
                        listItem.OpenComponent<MListItemContent>(45);
                        listItem.AddAttribute(46, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MListItemTitle>(47);
                            content.AddAttribute(48, "ChildContent", (RenderFragment)(title => title.AddContent(49, item)));
                            content.CloseComponent();
                        }));
                        listItem.CloseComponent();
                    }));
                    list.CloseComponent();

                    list.OpenComponent<MDivider>(51);
                    list.CloseComponent();
                }
            }));
            main.CloseComponent();

            main.OpenComponent<MInfiniteScroll>(53);
            main.AddComponentParameter(54, "OnLoad", EventCallback.Factory.Create<InfiniteScrollLoadEventArgs>(this, OnLoad));
            // On the first render _main is null, so Parent is null. Re-renders after _main is
            // captured, such as those after an OnLoad, pass its Ref instead.
            ElementReference? mainRef = _main?.Ref;
            OneOf<ElementReference, string>? parent = mainRef.HasValue ? mainRef.Value : null;
            main.AddComponentParameter(55, "Parent", parent);
            main.CloseComponent();
        }));
        // The capture must follow MMain's attributes in the builder. It fires when MMain is
        // instantiated, after this method returns.
        builder.AddComponentReferenceCapture(56, value => _main = (MMain)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sets Empty once a load returns no rows so the infinite scroll stops asking; rows are
    /// appended only after the status is set. A failed load sets Error, so the user can retry.
    /// </summary>
    private async Task OnLoad(InfiniteScrollLoadEventArgs args)
    {
        try
        {
            var data = await MockRequest();
            args.Status = data.Count == 0
                ? InfiniteScrollLoadStatus.Empty
                : InfiniteScrollLoadStatus.Ok;
            _items.AddRange(data);
        }
        catch
        {
            // Any exception, including the mock TimeoutException, becomes Error, and no rows are
            // added.
            args.Status = InfiniteScrollLoadStatus.Error;
        }
    }

    async Task<List<string>> MockRequest()
    {
        // This check comes before the delay, so once three batches are out the empty answer comes
        // at once and OnLoad sets Empty.
        if (_count >= 3)
        {
            return new();
        }

        await Task.Delay(2000);

        // Trace: call one returns 0–9 and sets _count to 1. Call two waits, sets _mockError and
        // throws. The retry passes this check and returns 10–19, call four returns 20–29, and call
        // five returns empty, giving 30 rows in all.
        if (_count == 1 && !_mockError)
        {
            _mockError = true;

            throw new TimeoutException("Mock error");
        }

        _count += 1;

        // Numbers start at the current row count, since OnLoad appends only after this returns, so
        // they continue from the end of the list.
        return Enumerable.Range(_items.Count, 10)
                         .Select(n => n.ToString())
                         .ToList();
    }
}
