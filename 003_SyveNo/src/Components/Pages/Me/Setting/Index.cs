// 功能名：个人中心设置TAB

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace SyveNo.Components.Pages.Me.Setting
{
    /// <summary>
    /// Renders an authorized settings page with a toolbar, a list of setting rows, a footer and two
    /// dialog components, all built directly with RenderTreeBuilder. BuildRenderTree lays out the
    /// page and hands the rows to BuildListItems, which calls RenderListItem once per row with a
    /// click callback, a title fragment and optional action content. Row clicks open the captured
    /// dialogs, toggle the theme, clear local storage, or record the signed-in account in a
    /// local-storage list before logging out. On initialization the status bar is set and, on
    /// Android or iOS, the upgrade service is queried so the version row can show a "new" chip.
    /// </summary>
    [Authorize]
    [Route("/setting/index")]
    public class Index : ComponentBase
    {
        [Inject] private Models.Settings _settings { get; set; } = null!;
        [Inject] private Services.IUpgradeService _upgradeService { get; set; } = null!;
        [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
        [Inject] private Services.UserService _userSvc { get; set; } = null!;
        [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; } = null!;
        [Inject] private IPopupService _popSvc { get; set; } = null!;
        [Inject] private MasaBlazor MasaBlazor { get; set; } = null!;

        /// <summary>
        /// Both dialog references are assigned by the reference captures at the end of
        /// BuildRenderTree, so they are only set after the first render. The click handlers that
        /// use them can only fire after that render.
        /// </summary>
        DialogArticle refDialogArticle = null!;
        SyveNo.Components.Shared.Com.ComDialogUpgrade refComDialogUpgrade = null!;
        private string themeTxt = "";
        /// <summary>
        /// Starts false, so the night icon is shown first whatever the current app theme is. Only
        /// IsDarkChanged flips it.
        /// </summary>
        private bool isDark = false;
        /// <summary>
        /// Set only by CheckVersion. It is never reset to false while the page lives.
        /// </summary>
        private bool hasNew = false;

        /// <summary>
        /// Sequence numbers are constants so the renderer's diff can match frames between renders.
        /// Numbers inside each nested RenderFragment restart at 0 because each fragment writes its
        /// own frame sequence.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MToolbar>(0);
            builder.AddComponentParameter(1, "App", true);
            // Parameters are passed as object values, so the value must already be a StringNumber
            // to be assigned to the component's StringNumber parameter.
            builder.AddComponentParameter(2, "Elevation", (BlazorComponent.StringNumber)0);
            builder.AddComponentParameter(3, "Dense", true);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MButton>(0);
                toolbar.AddComponentParameter(1, "Icon", true);
                toolbar.AddComponentParameter(2, "Href", "/me");
                toolbar.AddComponentParameter(3, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MIcon>(0);
                    button.AddComponentParameter(1, "ChildContent", Text("mdi-chevron-left"));
                    button.CloseComponent();
                }));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MToolbarTitle>(4);
                toolbar.AddComponentParameter(5, "ChildContent", Text("设置"));
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MMain>(5);
            builder.AddComponentParameter(6, "Class", "main-home");
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(main =>
            {
                main.OpenComponent<MList>(0);
                main.AddComponentParameter(1, "Nav", true);
                main.AddComponentParameter(2, "Flat", true);
                main.AddComponentParameter(3, "Class", "mt-5");
                main.AddComponentParameter(4, "ChildContent", (RenderFragment)(list =>
                {
                    list.OpenComponent<MListItemGroup>(0);
                    // The method group becomes the group's content, so every row is produced by
                    // BuildListItems.
                    list.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildListItems);
                    list.CloseComponent();
                }));
                main.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MFooter>(8);
            builder.AddComponentParameter(9, "Class", "noBg");
            builder.AddComponentParameter(10, "Style", "font-size:10px;");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<MCol>(0);
                footer.AddComponentParameter(1, "Class", "text-center");
                footer.AddComponentParameter(2, "Cols", (BlazorComponent.StringNumber)12);
                footer.AddComponentParameter(3, "ChildContent", Text("ICP备案号：沪ICP备00000000号-1"));
                footer.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogArticle>(12);
            // Stores the rendered DialogArticle instance so the About and privacy rows can call
            // Show on it.
            builder.AddComponentReferenceCapture(13, value => refDialogArticle = (DialogArticle)value);
            builder.CloseComponent();

            builder.OpenComponent<SyveNo.Components.Shared.Com.ComDialogUpgrade>(14);
            builder.AddComponentReferenceCapture(15, value => refComDialogUpgrade = (SyveNo.Components.Shared.Com.ComDialogUpgrade)value);
            builder.CloseComponent();
        }

        private void BuildListItems(RenderTreeBuilder group)
        {
            // The theme row is left out on iOS, so there the list starts with the About row.
            if (DeviceInfo.Current.Platform != DevicePlatform.iOS)
            {
                group.OpenComponent<MListItem>(0);
                group.AddComponentParameter(1, "Class", "bb-1");
                group.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MListItemContent>(0);
                    item.AddComponentParameter(1, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MListItemTitle>(0);
                        content.AddComponentParameter(1, "ChildContent", Text("主题"));
                        content.CloseComponent();
                    }));
                    item.CloseComponent();
                    item.OpenComponent<MListItemAction>(2);
                    item.AddComponentParameter(3, "ChildContent", (RenderFragment)(action =>
                    {
                        // The two branches use different sequence numbers (0 and 3), so the diff
                        // treats the sun and moon icons as different frames instead of patching
                        // one into the other. Both branches call IsDarkChanged.
                        if (isDark)
                        {
                            action.OpenComponent<MIcon>(0);
                            action.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, IsDarkChanged));
                            action.AddComponentParameter(2, "ChildContent", Text("mdi-white-balance-sunny"));
                            action.CloseComponent();
                        }
                        else
                        {
                            action.OpenComponent<MIcon>(3);
                            action.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, IsDarkChanged));
                            action.AddComponentParameter(5, "ChildContent", Text("mdi-weather-night"));
                            action.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                group.CloseComponent();
            }

            // Each RenderListItem call emits frames numbered from 0. Wrapping every call in its
            // own region gives it a separate sequence scope, so rows with identical numbers do not
            // collide in the diff.
            group.OpenRegion(3);
            RenderListItem(group, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => { refDialogArticle?.Show("关于我们", "https://www.company.example/Info/corporation_introduction"); }),
                title =>
                {
                    // The title is the text followed by the app name from AppInfo, rendered as two
                    // adjacent content frames.
                    title.AddContent(0, "关于");
                    title.AddContent(1, AppInfo.Current.Name);
                },
                false);
            group.CloseRegion();

            group.OpenRegion(4);
            // Clicking asks the upgrade dialog to check for a version. The action slot shows
            // AppInfo.Current.Version.
            RenderListItem(group, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => refComDialogUpgrade.GetVersionNew(true)),
                title =>
                {
                    title.AddContent(0, "当前版本  ");
                    // hasNew is set during OnInitializedAsync, so the red chip appears on the
                    // render that follows the version check.
                    if (hasNew)
                    {
                        title.OpenComponent<MChip>(1);
                        title.AddComponentParameter(2, "XSmall", true);
                        title.AddComponentParameter(3, "Color", "red");
                        title.AddComponentParameter(4, "TextColor", "white");
                        title.AddComponentParameter(5, "Class", "ma-0 px-1 ml-2");
                        title.AddComponentParameter(6, "ChildContent", Text("new"));
                        title.CloseComponent();
                    }
                },
                true,
                action => action.AddContent(0, AppInfo.Current.Version));
            group.CloseRegion();

            group.OpenRegion(5);
            // Opens the article dialog with the privacy URL taken from the injected settings.
            RenderListItem(group, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => { refDialogArticle.Show("隐私政策", _settings.PolicyPrivacyUrl); }),
                Text("隐私政策"),
                true);
            group.CloseRegion();

            group.OpenRegion(6);
            // ClearAsync empties all local storage, including the DestoryAccounts list that
            // Destroy writes.
            RenderListItem(group, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, ClearCache),
                Text("清理缓存"),
                true);
            group.CloseRegion();

            group.OpenRegion(7);
            RenderListItem(group, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, Destroy),
                Text("删除账户"),
                true);
            group.CloseRegion();
        }

        /// <summary>
        /// clickAttribute names the MListItem parameter that receives onClick, and title is placed
        /// inside an MListItemTitle. When hasAction is true an MListItemAction is always rendered,
        /// empty if actionContent is null. For example, the About row passes false and gets no
        /// action element, while the privacy row passes true with no content and gets an empty one.
        /// </summary>
        private static void RenderListItem(RenderTreeBuilder builder, string clickAttribute, EventCallback<MouseEventArgs> onClick, RenderFragment title, bool hasAction, RenderFragment? actionContent = null)
        {
            builder.OpenComponent<MListItem>(0);
            builder.AddComponentParameter(1, "Class", "bb-1");
            builder.AddComponentParameter(2, clickAttribute, onClick);
            // ItemContent is a RenderFragment<ItemContext>. The context argument is not used, so
            // every row renders the same whatever its item state.
            builder.AddComponentParameter(3, "ItemContent", (RenderFragment<BlazorComponent.ItemContext>)(context => item =>
            {
                item.OpenComponent<MListItemContent>(0);
                item.AddComponentParameter(1, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MListItemTitle>(0);
                    content.AddComponentParameter(1, "ChildContent", title);
                    content.CloseComponent();
                }));
                item.CloseComponent();
                if (hasAction)
                {
                    item.OpenComponent<MListItemAction>(2);
                    if (actionContent != null)
                    {
                        item.AddComponentParameter(3, "ChildContent", actionContent);
                    }
                    item.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a fixed string as a fragment with one content frame at sequence 0.
        /// </summary>
        private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

        /// <summary>
        /// Runs before OnInitializedAsync, so the status bar is already set when the version check
        /// starts.
        /// </summary>
        protected override void OnInitialized()
        {
            SyveNo.Libraries.StatusBarHelper.SetGrayBar();
            // Maps the requested theme to a label. Any value other than Light or Dark gives
            // "Unknown".
            themeTxt = AppInfo.Current.RequestedTheme switch
            {
                AppTheme.Light => "Light theme",
                AppTheme.Dark => "Dark theme",
                _ => "Unknown",
            };
        }

        /// <summary>
        /// The first render can happen before this awaited check finishes, and the component
        /// renders again once it completes.
        /// </summary>
        protected override async Task OnInitializedAsync() => await CheckVersion();

        void IsDarkChanged()
        {
            // The flag and ToggleTheme change together. isDark therefore tracks only the toggles
            // made on this page, not the theme the app started with.
            isDark = !isDark;
            MasaBlazor.ToggleTheme();
        }

        async Task Destroy()
        {
            try
            {
                // User info is loaded before the confirmation. Any exception here or later is
                // shown as a toast.
                var userInfo = await _userSvc.GetUserInfo(false);
                // If the user declines, nothing is stored and there is no logout. On confirmation
                // the provider is cast to ExternalAuthStateProvider before Logout. Any other
                // provider type makes the cast throw, and the catch shows the message as a toast.
                if (await _popSvc.ConfirmAsync("删除账号警示", "删除后将无法使用当前账号登录系统，您确认继续删除账号吗？"))
                {
                    // GetItemAsync gives null when the key is absent, and that case starts an
                    // empty list.
                    var accounts = await _localStorage.GetItemAsync<List<Models.DestoryAccount>>("DestoryAccounts");
                    if (accounts == null)
                    {
                        accounts = new List<Models.DestoryAccount>();
                    }
                    // Entries are matched on the upper-cased client code and the lower-cased user
                    // name, the same forms that are stored. For example, client "abc" with user
                    // "Bob" and client "ABC" with user "bob" share one entry. A match only gets a
                    // new DestoryTime, so repeated deletions never add duplicates.
                    var account = accounts.FirstOrDefault(q => q.ClientCode == userInfo.Client.Code.ToUpper() && q.UserName == userInfo.UserName.ToLower());

                    if (account == null)
                    {
                        accounts.Add(new Models.DestoryAccount()
                        {
                            ClientCode = userInfo.Client.Code.ToUpper(),
                            UserName = userInfo.UserName.ToLower(),
                            DestoryTime = DateTime.Now
                        });
                        await _localStorage.SetItemAsync("DestoryAccounts", accounts);
                    }
                    else
                    {
                        // The found entry is a reference into accounts, so writing the whole list
                        // back saves the updated time.
                        account.DestoryTime = DateTime.Now;
                        await _localStorage.SetItemAsync("DestoryAccounts", accounts);
                    }
                    ((Libraries.ExternalAuthStateProvider)AuthenticationStateProvider).Logout();
                }
            }
            catch (Exception ex)
            {
                await _popSvc.ShowToast(ex.Message, BlazorComponent.AlertTypes.Warning);
            }
        }

        async Task CheckVersion()
        {
            // On any other platform no check runs and hasNew stays false.
            if (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                var upgradeInfo = await _upgradeService.CheckUpdatesAsync();
                // A null LatestVersion leaves hasNew false. Otherwise any inequality of the two
                // Version values sets it: current 1.2.0 against latest 1.3.0 sets it, and so does
                // latest 1.1.0.
                if ((upgradeInfo["LatestVersion"] != null) && upgradeInfo["CurrentVersion"].Version != upgradeInfo["LatestVersion"].Version)
                {
                    hasNew = true;
                    return;
                }
            }
        }

        async Task ClearCache()
        {
            // The whole store is cleared before the completion toast is shown. If ClearAsync
            // throws, no toast appears.
            await _localStorage.ClearAsync();
            await _popSvc.ShowToast("清理完成", BlazorComponent.AlertTypes.None);
        }
    }
}
