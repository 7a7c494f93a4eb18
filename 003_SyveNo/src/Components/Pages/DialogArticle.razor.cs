/*
 * Shows a page in a full-screen dialog: a toolbar with a close button and title, and below it an
 * iframe with a loading indicator. Callers open it through Show, which sets the title and address
 * and re-renders. Hide, the dialog's ValueChanged callback or the navigation handler close it.
 * After the first render it registers a location-changing handler, so navigating while the dialog
 * is open closes the dialog instead of leaving the page. Dispose resets the state and removes that
 * handler.
 */
using BlazorComponent;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SyveNo.Components.Pages;

/// <summary>
/// 文章阅读器
/// </summary>
[Authorize]
public class DialogArticle : ComponentBase, IDisposable
{
    [Inject] NavigationManager _navManager { get; set; }
    [Inject] IPopupService _popSvc { get; set; }

    /// <summary>
    /// Bound to MDialog's Value, so changing it opens or closes the dialog on the next render.
    /// </summary>
    public bool Dialog { get; set; } = false;
    public string Title { get; set; } = "";
    public string Url { get; set; } = "";
    /// <summary>
    /// While false, the iframe is hidden with display:none and ComLoading is drawn. IFrameLoaded
    /// sets it to true.
    /// </summary>
    bool iframeLoaded = false;
    /// <summary>
    /// Handle returned by RegisterLocationChangingHandler. It is null until the first render, which
    /// is why Dispose uses the null-conditional call.
    /// </summary>
    IDisposable registration;

    /// <summary>
    /// Sequence numbers are fixed literals, one per position in the tree, because Blazor's diffing
    /// matches frames by them. Keep them unique when adding frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MDialog>(0);
        builder.AddComponentParameter(1, "Fullscreen", true);
        builder.AddComponentParameter(2, "Transition", "dialog-bottom-transition");
        builder.AddComponentParameter(3, "Value", Dialog);
        // Writes the dialog's own close requests back into Dialog, so the next render does not
        // reopen it.
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => Dialog = value));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MCard>(6);
            card.AddComponentParameter(7, "Style", "height:100%; padding:0;margin:0;");
            card.AddAttribute(8, "ChildContent", (RenderFragment)(cardContent =>
            {
                cardContent.OpenComponent<MToolbar>(9);
                cardContent.AddComponentParameter(10, "Elevation", (StringNumber)0);
                cardContent.AddComponentParameter(11, "Dense", true);
                cardContent.AddAttribute(12, "ChildContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MButton>(13);
                    toolbar.AddComponentParameter(14, "Icon", true);
                    // Because the callback targets this component, it re-renders after Hide runs,
                    // so Hide needs no StateHasChanged.
                    toolbar.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
                    toolbar.AddAttribute(16, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenComponent<MIcon>(17);
                        button.AddAttribute(18, "ChildContent", (RenderFragment)(icon =>
                        {
                            icon.AddContent(19, "mdi-close-circle");
                        }));
                        button.CloseComponent();
                    }));
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MSpacer>(20);
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MToolbarTitle>(21);
                    toolbar.AddAttribute(22, "ChildContent", (RenderFragment)(title =>
                    {
                        title.AddContent(23, Title);
                    }));
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MSpacer>(24);
                    toolbar.CloseComponent();
                }));
                cardContent.CloseComponent();
                cardContent.OpenComponent<MMain>(25);
                cardContent.AddComponentParameter(26, "Class", "main-home");
                // The height leaves room for the dense toolbar above, so the frame fills the rest
                // of the viewport.
                cardContent.AddComponentParameter(27, "Style", "height: calc(100vh - 48px);padding-bottom:0!important;");
                cardContent.AddAttribute(28, "ChildContent", (RenderFragment)(main =>
                {
                    main.OpenElement(29, "iframe");
                    main.AddAttribute(30, "src", Url);
                    main.AddAttribute(31, "Class", "ma-0 pa-0");
                    // The frame stays in the tree while hidden rather than being left out, so it
                    // still loads and can fire onload.
                    main.AddAttribute(32, "style", "height:100%;width:100%;border:0;" + (!iframeLoaded ? "display:none" : ""));
                    // The callback re-renders the component after IFrameLoaded, which swaps the
                    // indicator for the visible frame.
                    main.AddAttribute(33, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, IFrameLoaded));
                    main.CloseElement();
                    // The loading indicator is shown until the frame's onload; Show resets
                    // iframeLoaded only for another address, whose frame loads again.
                    if (!iframeLoaded)
                    {
                        main.OpenComponent<ComLoading>(34);
                        main.CloseComponent();
                    }
                }));
                cardContent.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// StateHasChanged is needed because this is called from outside the component's own events.
    /// For example, Show("A", "u1"), then Hide, then Show("B", "u1") keeps iframeLoaded true and
    /// shows the frame at once. Show("B", "u2") shows the indicator again.
    /// </summary>
    public void Show( string title,string url)
    {
        Dialog = true;
        Title = title;
        // Another article loads anew, so its frame waits for its own onload.
        if (Url != url) iframeLoaded = false;
        Url = url;
        StateHasChanged();
    }

    public void Hide()
    {
        Dialog = false;
    }

    private void IFrameLoaded(ProgressEventArgs e)
    {
        iframeLoaded = true;
    }
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Registered once, on the first render. The handle is kept so Dispose can unregister
            // it.
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    /// <summary>
    /// While the dialog is open, any navigation is cancelled and only closes the dialog. When it is
    /// closed, navigation proceeds untouched. StateHasChanged is required because this handler is
    /// not a component event.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        if (Dialog)
        {
            Dialog = false;
            context.PreventNavigation();
            // 刷新界面
            StateHasChanged();
        }
        return ValueTask.CompletedTask;
    }

    // 释放
    public void Dispose()
    {
        Dialog = false;
        Title = "加载中";
        iframeLoaded = false;
        registration?.Dispose();
    }
}
