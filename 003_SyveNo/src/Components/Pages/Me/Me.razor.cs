/*
 * Shows the signed-in user's "me" page: a header with an avatar, name, company and employee
 * number, two menus of links, and a bottom navigation bar. The render tree is built by hand in C#,
 * with RenderHeader and RenderMenuItem as helpers. OnInitializedAsync loads the user info into
 * model once, and every rendered value reads from that shared field. After the first render, a
 * location-changing handler is registered; it limits navigation to a fixed route list, and Dispose
 * removes it.
 */
using Masa.Blazor;
using BlazorComponent;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using SyveNo.Services;
using Shares.Enums;
using SyveNo.Models;
using ClientApi;
using SyveNo.Libraries;
using SyveNo.Components.Shared;
using CommunityToolkit.Maui.Alerts;

namespace SyveNo.Components.Pages.Me;
/// <summary>
/// 我的
/// </summary>

[Authorize]
[Route("/me")]
public class Me : ComponentBase, IDisposable
{
    #region ========常用服务声明========
    [Inject] private ClientInfo clientInfo { get; set; }
    [Inject] private IPopupService _popSvc { get; set; }
    [Inject] private MasaBlazor MasaBlazor { get; set; }
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] private UserService _userSvc { get; set; }
    [Inject] private NavigationManager _navManager { get; set; }
    #endregion ========常用服务声明========
    /// <summary>
    /// Starts as an empty instance so the header can render before loading finishes or if loading
    /// fails. It becomes null only if GetUserInfo returns null, which is why every read uses
    /// null-conditional access.
    /// </summary>
    private ModelUserInfo model = new ModelUserInfo();

    /// <summary>
    /// The top level uses sequence numbers 0–3 for MMain and 4–5 for the BottomNavigation sibling.
    /// Each ChildContent lambda gets its own builder, so its numbering starts again at 0. The
    /// numbers must stay constant per call site for the renderer's diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MMain>(0);
        builder.AddComponentParameter(1, "Class", "main-home");
        builder.AddComponentParameter(2, "Style", "height: calc(100vh - 56px);");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(main =>
        {
            main.OpenComponent<MSheet>(0);
            main.AddComponentParameter(1, "Class", "py-4");
            main.AddComponentParameter(2, "Elevation", (StringNumber)0);
            main.AddComponentParameter(3, "Style", "border-radius:0;");
            // RenderHeader is passed as a method group cast to RenderFragment, so the header is
            // re-rendered with the sheet's content.
            main.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderHeader);
            main.CloseComponent();

            main.OpenComponent<MList>(5);
            main.AddComponentParameter(6, "Nav", true);
            main.AddComponentParameter(7, "Color", "#ffffff");
            main.AddComponentParameter(8, "Class", "mt-5");
            main.AddComponentParameter(9, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenComponent<MListItemGroup>(0);
                list.AddComponentParameter(1, "ChildContent", (RenderFragment)(items =>
                {
                    // Each target path also appears in OnLocationChanging's allowed list; a new
                    // menu entry needs its path added there or the navigation is blocked.
                    RenderMenuItem(items, 0, "mdi-information-outline", "个人资料",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/me-info")));
                    RenderMenuItem(items, 1, "mdi-card-account-details-star-outline", "预订证件信息",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/credentials")));
                    RenderMenuItem(items, 2, "mdi-star-circle-outline", "我的差旅标准",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/standards")));
                }));
                list.CloseComponent();
            }));
            main.CloseComponent();

            main.OpenComponent<MList>(10);
            main.AddComponentParameter(11, "Nav", true);
            main.AddComponentParameter(12, "Color", "#ffffff");
            main.AddComponentParameter(13, "Class", "mt-5");
            main.AddComponentParameter(14, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenComponent<MListItemGroup>(0);
                list.AddComponentParameter(1, "ChildContent", (RenderFragment)(items =>
                {
                    RenderMenuItem(items, 0, "mdi-cog-outline", "设置",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/setting/index")));
                    RenderMenuItem(items, 1, "mdi-logout-variant", "退出登录",
                        EventCallback.Factory.Create<MouseEventArgs>(this, mLogout));
                }));
                list.CloseComponent();
            }));
            main.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BottomNavigation>(4);
        builder.AddComponentParameter(5, "index", (StringNumber)2);
        builder.CloseComponent();
    }

    /// <summary>
    /// The avatar shows AvatarCode in a colored circle. The text block beside it shows the name,
    /// then "企业：name (code)" and "工号：username"; missing values render as empty text, e.g. "企业： ()".
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display:flex");
        builder.OpenComponent<MAvatar>(2);
        builder.AddComponentParameter(3, "Color", AvatarColor());
        builder.AddComponentParameter(4, "Size", (StringNumber)50);
        builder.AddComponentParameter(5, "Style", "margin:0px 10px 10px 20px;");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(avatar =>
        {
            avatar.OpenElement(0, "span");
            avatar.AddAttribute(1, "class", "white--text text-h5");
            avatar.AddContent(2, AvatarCode);
            avatar.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", " margin:0 0px 10px 10px");
        builder.OpenElement(9, "h2");
        builder.AddContent(10, model?.Name);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "style", "color:#aaa; font-size:12px;");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "color:#aaa; font-size:12px;");
        builder.AddContent(15, "企业：");
        builder.AddContent(16, model?.Client?.Name);
        builder.AddContent(17, " (");
        builder.AddContent(18, model?.Client?.Code);
        builder.AddContent(19, ")");
        builder.CloseElement();
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "style", "color:#aaa; font-size:12px;");
        builder.AddContent(22, "工号：");
        builder.AddContent(23, model?.UserName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Wraps the item in a region keyed by the caller's sequence, so every item can reuse inner
    /// sequence numbers 0–3 without clashing with its siblings. The caller passes 0, 1, 2 within a
    /// group.
    /// </summary>
    private void RenderMenuItem(RenderTreeBuilder builder, int sequence, string icon, string title, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MListItem>(0);
        builder.AddComponentParameter(1, "Color", "#ffffff");
        // The callback is passed under the lowercase name "onclick", so the handler is supplied
        // through that parameter name on MListItem.
        builder.AddComponentParameter(2, "onclick", onClick);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MListItemIcon>(0);
            item.AddComponentParameter(1, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<MIcon>(0);
                iconBuilder.AddComponentParameter(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, icon)));
                iconBuilder.CloseComponent();
            }));
            item.CloseComponent();
            item.OpenComponent<MListItemContent>(2);
            item.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MListItemTitle>(0);
                content.AddComponentParameter(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
                content.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    #region ========页面变量申明========
    /// <summary>
    /// Runs once per component instance, before the first render completes. GetUserInfo's result
    /// replaces model, and re-rendering afterwards picks up the new values.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        //沉浸式透明状态栏
        StatusBarHelper.SetGrayBar();
        try
        {
            model = await _userSvc.GetUserInfo(false);
        }
        catch (Exception ex)
        {
            // On failure the exception message is shown as a short native toast, model keeps its
            // previous value, and the page still renders.
            await Toast.Make(ex.Message, duration: CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
        }
    }

    private string AvatarColor()
    {
        string resultValue = "";
        // A null model or any gender other than 女 falls to the default and gets the same
        // color as 男.
        switch (model?.Gender)
        {
            case Shares.Enums.EnumGenderType.男:
                resultValue = "primary";
                break;
            case Shares.Enums.EnumGenderType.女:
                resultValue = "red";
                break;
            default:
                resultValue = "primary";
                break;
        }
        return resultValue;
    }

    public string AvatarCode
    {
        get
        {
            // Null, empty or whitespace-only names give an empty avatar.
            if (string.IsNullOrWhiteSpace(model?.Name))
            {
                return "";
            }
            // Takes the first UTF-16 character and upper-cases it; for example "lisa" gives "L". A
            // CJK first character is unchanged by ToUpper.
            return (model.Name.Substring(0, 1)).ToUpper();
        }
    }

    #region ========接收ChildComponent传递的数据========
    private async Task mLogout()
    {
        // Logout runs only when the user confirms; cancelling leaves the session untouched.
        var result = await _popSvc.ConfirmAsync("确认", "您确定要登出当前账户吗?", AlertTypes.None);
        if (result)
        {
            ((ExternalAuthStateProvider)AuthenticationStateProvider).Logout();
        }
    }

    private void mChangeToken()
    {
        Microsoft.Maui.Storage.Preferences.Clear();
    }
    #endregion ========接收ChildComponent传递的数据========
    /// <summary>
    /// Registration waits for the first render and happens once, so repeated renders do not stack
    /// handlers.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }
    private IDisposable? registration;
    /// <summary>
    /// Runs for every navigation attempt, including those from the menu and the bottom bar, while
    /// this page is alive. TargetLocation is compared to the list by exact, case-sensitive string
    /// match. Any target not in the list is cancelled with PreventNavigation.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        string[] allowedRoutes = ["/", "/order-entrance", "/me", "/me-info", "/credentials", "/standards", "/setting/index"];
        if (!allowedRoutes.Contains(context.TargetLocation))
        {
            context.PreventNavigation();
        }

        // Requests a re-render after every attempt, whether or not it was blocked.
        StateHasChanged();
        return ValueTask.CompletedTask;
    }

    public void Dispose()
    {
        // Unregisters the handler when the page is removed, so the route restriction ends with the
        // page. The null check covers disposal before any first render.
        registration?.Dispose();
    }

    #endregion ========页面变量申明========

}
