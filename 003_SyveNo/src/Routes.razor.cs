/*
 * Root Blazor component, built in code. It sends matched routes through AuthorizeRouteView with
 * MainLayout and shows Login in place of any page the user may not see. Unmatched URLs show
 * NotFoundPage inside the same layout. Before parameters apply it restores a login from a stored
 * token, and on init it runs destination setup. After the first render it watches navigation so
 * PageStateContainer keeps or drops saved page state. It re-renders on that container's OnChange
 * until disposed.
 */
using SyveNo.Components.Layout;
using SyveNo.Components.Pages;
using SyveNo.Libraries;
using SyveNo.Services;
using SyveNo.State;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Masa.Blazor;

namespace SyveNo;

[Authorize]
public class Routes : ComponentBase, IDisposable
{
    [Inject] private PageStateContainer pageState { get; set; } = default!;
    [Inject] private NavigationManager _navManager { get; set; } = default!;
    [Inject] private DestinationService _desSvc { get; set; } = default!;
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] private IPopupService _popSvc { get; set; } = default!;
    /// <summary>
    /// Handle kept so Dispose can remove the navigation handler.
    /// </summary>
    IDisposable? registration;

    /// <summary>
    /// Sequence numbers are fixed literals so render diffs stay stable. Nested fragments get their
    /// own builders, so the gap at 10 is harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, nameof(Router.AppAssembly), typeof(MauiProgram).Assembly);
        builder.AddAttribute(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found =>
        {
            found.OpenComponent<AuthorizeRouteView>(3);
            found.AddComponentParameter(4, nameof(AuthorizeRouteView.RouteData), routeData);
            found.AddComponentParameter(5, nameof(AuthorizeRouteView.DefaultLayout), typeof(MainLayout));
            found.AddAttribute(6, nameof(AuthorizeRouteView.Authorizing), (RenderFragment)(authorizing =>
            {
                authorizing.AddMarkupContent(7, "Authorizing...");
            }));
            // Login renders in place of the page, and the URL stays the same.
            found.AddAttribute(8, nameof(AuthorizeRouteView.NotAuthorized), (RenderFragment<AuthenticationState>)(context => notAuthorized =>
            {
                notAuthorized.OpenComponent<Login>(9);
                notAuthorized.CloseComponent();
            }));
            found.CloseComponent();
            // After each navigation, focus moves to the page's first h1 element.
            found.OpenComponent<FocusOnNavigate>(11);
            found.AddComponentParameter(12, nameof(FocusOnNavigate.RouteData), routeData);
            found.AddComponentParameter(13, nameof(FocusOnNavigate.Selector), "h1");
            found.CloseComponent();
        }));
        builder.AddAttribute(14, nameof(Router.NotFound), (RenderFragment)(notFound =>
        {
            // Unlike AuthorizeRouteView, LayoutView doesn't cascade authentication state, so it is
            // wrapped here for MainLayout to read.
            notFound.OpenComponent<CascadingAuthenticationState>(15);
            notFound.AddAttribute(16, nameof(CascadingAuthenticationState.ChildContent), (RenderFragment)(authState =>
            {
                authState.OpenComponent<LayoutView>(17);
                authState.AddComponentParameter(18, nameof(LayoutView.Layout), typeof(MainLayout));
                authState.AddAttribute(19, nameof(LayoutView.ChildContent), (RenderFragment)(layout =>
                {
                    layout.OpenComponent<NotFoundPage>(20);
                    layout.CloseComponent();
                }));
                authState.CloseComponent();
            }));
            notFound.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter set, not only the first. The awaited login finishes before base
    /// processing starts rendering. The cast relies on ExternalAuthStateProvider being the
    /// registered provider.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        if (!string.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)))
            await ((ExternalAuthStateProvider)AuthenticationStateProvider).LogInAsync();
        await base.SetParametersAsync(parameters);
    }
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Failures become a toast and are not rethrown, so routing still renders.
            await _desSvc.ExecuteInitAsync();
        }
        catch (Exception e)
        {
            await _popSvc.ShowToast(e.Message, BlazorComponent.AlertTypes.None);
        }

    }
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // firstRender is true only once, so a single handler is registered.
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    /// <summary>
    /// PrePage is the page being left. Example: leaving "order-flight/index" for
    /// "order-flight-details/5" adds nothing and skips the removal because the target has
    /// "order-flight-details/", so search state survives. Going to "flight-search" instead removes
    /// it.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        pageState.PrePage = _navManager.ToBaseRelativePath(_navManager.Uri);
        //关闭页面时，下个页面面路由中包含以下页面时，保存搜索页面状态（搜索信息和滚动条位置等）
        if (context.TargetLocation.Contains("order-flight/index"))
            pageState.AddIncludePattern("order-flight/index");
        //当前页面路由为以下页面且关闭页面时不包含此页状态时，清除搜索页面状态（搜索信息和滚动条位置等）
        if (pageState.PrePage == "order-flight/index" && !context.TargetLocation.Contains("order-flight-details/"))
            pageState.RemoveIncludePattern("order-flight/index");
        //关闭页面时，下个页面面路由中包含以下页面时，保存表哥航班页面状态（航班搜索条件和滚动条位置等）
        if (context.TargetLocation.Contains("flight-list/"))
            pageState.AddIncludePattern("flight-list/([^/]+)/(\\d+)");
        //关闭页面时，下个页面面路由中不包含以下页面时，清除表哥航班页面状态（航班搜索条件和滚动条位置等）
        if (context.TargetLocation.Contains("flight-search") || context.TargetLocation.Contains("order-flight-details/") || context.TargetLocation.Contains("order-flight/index"))
            pageState.RemoveIncludePattern("flight-list/([^/]+)/(\\d+)");
        // PreventNavigation is never called, so every navigation proceeds.
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// The container is a singleton, so without unsubscribing it would keep calling StateHasChanged
    /// on a disposed component.
    /// </summary>
    public void Dispose()
    {
        pageState.OnChange -= StateHasChanged;
        registration?.Dispose();
    }
    protected override void OnInitialized()
    {
        // Every OnChange raised by the page state triggers a re-render of the router tree.
        pageState.OnChange += StateHasChanged;
    }
}
