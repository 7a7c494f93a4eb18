/*
 * Renders an authorized page with two tabbed, infinitely scrolling lists of user credentials: the
 * signed-in user's own list ("my") and a searchable second list ("clk"). Each list has an
 * MInfiniteScroll that calls a load handler, which fetches the next page of 10 from
 * UserApi.GetCredentialsList, appends it and advances a page counter. A single shared
 * ComDialogCredential is opened from the add button or from a list row. After a save, mFormChange
 * either patches the matching row in place or reloads both lists. After a delete, mDeleteChange
 * reloads both lists. A reload clears the list, resets its page counter and changes the scroll's
 * key, so Blazor recreates the scroll component and it loads again from page 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BlazorComponent;
using ClientApi.Config;
using Commom;
using SyveNo.Components.Pages.Me.Com;
using SyveNo.Components.Shared.Com;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using OneOf;
using Shares.Dtos.Client;
using Shares.Enums;

namespace SyveNo.Components.Pages.Me
{
  [Authorize]
  [Route("/credentials")]
  public class Credentials : ComponentBase
  {
    [Inject] private UserService _userSvc { get; set; }
    [Inject] private UserApi _userApi { get; set; }
    [Inject] IPopupService _popSvc { get; set; }

    /// <summary>
    /// Set by the reference capture on the dialog during render; the add button and every list row
    /// call mOpen on it.
    /// </summary>
    ComDialogCredential refComDialogCredential;
    /// <summary>
    /// Shared by MTabs and MTabsItems, so its value must match one of the tab Values, "my" or
    /// "clk"; "my" selects the first tab on entry.
    /// </summary>
    private StringNumber tabs = "my";
    /// <summary>
    /// Appended by mMyCredentialsLoad and emptied by myFilter; CredentialItems reads it on every
    /// render, so changes show after the next render.
    /// </summary>
    private List<DtoUserCredential> myCredentials = new List<DtoUserCredential>();
    private List<DtoUserCredential> clkCredentials = new List<DtoUserCredential>();
    /// <summary>
    /// Filled by OnParametersSetAsync or lazily by either load handler; CredentialItems compares
    /// its UserName with each owner when labelling the second list.
    /// </summary>
    private ModelUserInfo userInfo;

    /// <summary>
    /// Hand-written render tree. The sequence numbers are fixed per call site so Blazor's diff can
    /// match frames between renders, so keep them constant and unique within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
      __builder.OpenComponent<MAppBar>(0);
      __builder.AddComponentParameter(1, "Elevation", (StringNumber)0);
      __builder.AddComponentParameter(2, "Dense", true);
      __builder.AddAttribute(3, "ChildContent", (RenderFragment)(bar =>
      {
        bar.OpenComponent<MButton>(4);
        bar.AddComponentParameter(5, "Icon", true);
        bar.AddComponentParameter(6, "Href", "/me");
        bar.AddAttribute(7, "ChildContent", (RenderFragment)(back =>
        {
          back.OpenComponent<MIcon>(8);
          back.AddAttribute(9, "ChildContent", TextContent("mdi-chevron-left"));
          back.CloseComponent();
        }));
        bar.CloseComponent();
        bar.OpenComponent<MSpacer>(12);
        bar.CloseComponent();
        bar.OpenComponent<MToolbarTitle>(14);
        bar.AddAttribute(15, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(16, "我的证件信息")));
        bar.CloseComponent();
        bar.OpenComponent<MSpacer>(18);
        bar.CloseComponent();
        bar.OpenComponent<MButton>(20);
        bar.AddComponentParameter(21, "Fab", true);
        bar.AddComponentParameter(22, "Small", true);
        bar.AddComponentParameter(23, "Elevation", (StringNumber)0);
        // Passes null as the id, unlike list rows, which pass their credential's Id.
        bar.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => refComDialogCredential.mOpen(null)));
        bar.AddAttribute(25, "ChildContent", (RenderFragment)(add =>
        {
          add.OpenComponent<MIcon>(26);
          add.AddComponentParameter(27, "Color", "indigo lighten-2");
          add.AddAttribute(28, "ChildContent", TextContent("mdi-plus-circle-outline"));
          add.CloseComponent();
        }));
        bar.CloseComponent();
      }));
      __builder.CloseComponent();

      __builder.OpenComponent<MMain>(31);
      // Fills the viewport less 48px and scrolls on its own, so the app bar stays in place.
      __builder.AddComponentParameter(32, "Style", "height:calc(100vh - 48px); overflow-y:auto;");
      __builder.AddAttribute(33, "ChildContent", (RenderFragment)(main =>
      {
        main.OpenComponent<MTabs>(34);
        main.AddComponentParameter(35, "FixedTabs", true);
        main.AddComponentParameter(36, "Value", tabs);
        // Two-way binding: a tab click writes tabs, and MTabsItems reads the same field, so the
        // visible panel follows the selected tab.
        main.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, (StringNumber value) => tabs = value));
        main.AddAttribute(38, "ChildContent", (RenderFragment)(tabBar =>
        {
          tabBar.OpenComponent<MTab>(39);
          tabBar.AddComponentParameter(40, "Value", (StringNumber)"my");
          tabBar.AddComponentParameter(41, "Class", "primary--text");
          tabBar.AddAttribute(42, "ChildContent", (RenderFragment)(tab => tab.AddMarkupContent(43, "我的证件")));
          tabBar.CloseComponent();
          tabBar.OpenComponent<MTab>(45);
          tabBar.AddComponentParameter(46, "Value", (StringNumber)"clk");
          tabBar.AddComponentParameter(47, "Class", "primary--text");
          tabBar.AddAttribute(48, "ChildContent", (RenderFragment)(tab => tab.AddMarkupContent(49, "常旅客证件")));
          tabBar.CloseComponent();
        }));
        main.CloseComponent();

        main.OpenComponent<MTabsItems>(51);
        main.AddComponentParameter(52, "Value", tabs);
        main.AddAttribute(53, "ChildContent", (RenderFragment)(items =>
        {
          items.OpenComponent<MTabItem>(54);
          items.AddComponentParameter(55, "Value", (StringNumber)"my");
          items.AddAttribute(56, "ChildContent", (RenderFragment)(myTab =>
          {
            myTab.OpenComponent<MCard>(57);
            myTab.AddComponentParameter(58, "Flat", true);
            myTab.AddAttribute(59, "ChildContent", (RenderFragment)(card =>
            {
              card.OpenComponent<MContainer>(60);
              card.AddComponentParameter(61, "Class", "mb-0 UserSelectBox pt-0");
              card.AddComponentParameter(62, "Style", "height:calc(100vh - 96px); overflow-y:auto;");
              card.AddAttribute(63, "ChildContent", (RenderFragment)(container =>
              {
                container.OpenComponent<MList>(64);
                container.AddComponentParameter(65, "TwoLine", true);
                container.AddComponentParameter(66, "Class", "mt-0 pt-0");
                // showOwner is false because every row in this list belongs to the signed-in user.
                container.AddAttribute(67, "ChildContent", CredentialItems(myCredentials, false));
                container.CloseComponent();

                container.OpenComponent<MInfiniteScroll>(116);
                container.AddComponentParameter(117, "OnLoad", EventCallback.Factory.Create<InfiniteScrollLoadEventArgs>(this, mMyCredentialsLoad));
                // Parent points the scroll at the container element, read from the reference
                // captured on the surrounding MContainer.
                OneOf<ElementReference, string>? myParent = _myCredentialsContainer.Ref;
                container.AddComponentParameter(118, "Parent", myParent);
                // The scroll supplies the load function; LoadMoreButton wraps it in a text button.
                container.AddAttribute(119, "LoadMoreContent", (RenderFragment<Func<Task>>)LoadMoreButton);
                // Changing myInfiniteScrollKey makes Blazor discard this MInfiniteScroll and
                // create a new one, which starts loading again; myFilter relies on this.
                container.SetKey(myInfiniteScrollKey);
                container.AddComponentReferenceCapture(125, value => _myScroll = (MInfiniteScroll)value);
                container.CloseComponent();
              }));
              card.AddComponentReferenceCapture(126, value => _myCredentialsContainer = (MContainer)value);
              card.CloseComponent();
            }));
            myTab.CloseComponent();
          }));
          items.CloseComponent();

          items.OpenComponent<MTabItem>(128);
          items.AddComponentParameter(129, "Value", (StringNumber)"clk");
          items.AddAttribute(130, "ChildContent", (RenderFragment)(clkTab =>
          {
            clkTab.OpenComponent<MCard>(131);
            clkTab.AddComponentParameter(132, "Flat", true);
            clkTab.AddComponentParameter(133, "Style", "height:calc(100vh - 96px); overflow-y:auto;");
            clkTab.AddAttribute(134, "ChildContent", (RenderFragment)(card =>
            {
              card.OpenComponent<MContainer>(135);
              card.AddComponentParameter(136, "Class", "mb-0 pb-0");
              card.AddAttribute(137, "ChildContent", (RenderFragment)(search =>
              {
                search.OpenComponent<MForm>(138);
                // The FormContext argument is not used; the form only hosts the search field.
                search.AddAttribute(139, "ChildContent", (RenderFragment<FormContext>)(context => field =>
                {
                  field.OpenComponent<MTextField<string>>(140);
                  field.AddComponentParameter(141, "Label", "常旅客证件搜索");
                  field.AddComponentParameter(142, "Placeholder", "姓名、工号");
                  field.AddComponentParameter(143, "Filled", true);
                  field.AddComponentParameter(144, "Rounded", true);
                  field.AddComponentParameter(145, "Dense", true);
                  field.AddComponentParameter(146, "HideDetails", (StringBoolean)true);
                  field.AddComponentParameter(147, "AppendIcon", "mdi-magnify");
                  // The search icon triggers clkFilter, which resets the list and key; the
                  // recreated scroll then loads with the current clkQuery.
                  field.AddComponentParameter(148, "OnAppendClick", EventCallback.Factory.Create<MouseEventArgs>(this, clkFilter));
                  // Value, ValueChanged and ValueExpression together act as a manual two-way
                  // binding on clkQuery. Typing only updates the field; nothing reloads until the
                  // search icon is clicked.
                  field.AddComponentParameter(149, "Value", clkQuery);
                  field.AddComponentParameter(150, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => clkQuery = value));
                  field.AddComponentParameter(151, "ValueExpression", (Expression<Func<string>>)(() => clkQuery));
                  field.CloseComponent();
                }));
                search.CloseComponent();
              }));
              card.CloseComponent();

              card.OpenComponent<MContainer>(153);
              card.AddComponentParameter(154, "Class", "mb-0 UserSelectBox pt-0");
              card.AddComponentParameter(155, "Style", "height:calc(100vh - 148px); overflow-y:auto;");
              card.AddAttribute(156, "ChildContent", (RenderFragment)(container =>
              {
                container.OpenComponent<MList>(157);
                container.AddComponentParameter(158, "TwoLine", true);
                container.AddComponentParameter(159, "Class", "mt-2 pt-0");
                // showOwner is true so each row shows whose credential it is.
                container.AddAttribute(160, "ChildContent", CredentialItems(clkCredentials, true));
                container.CloseComponent();

                container.OpenComponent<MInfiniteScroll>(218);
                container.AddComponentParameter(219, "OnLoad", EventCallback.Factory.Create<InfiniteScrollLoadEventArgs>(this, mCLKCredentialsLoad));
                OneOf<ElementReference, string>? clkParent = _clkCredentialsContainer.Ref;
                container.AddComponentParameter(220, "Parent", clkParent);
                container.AddAttribute(221, "LoadMoreContent", (RenderFragment<Func<Task>>)LoadMoreButton);
                // Same key mechanism as the first list, driven by clkFilter.
                container.SetKey(clkInfiniteScrollKey);
                container.AddComponentReferenceCapture(227, value => _clkScroll = (MInfiniteScroll)value);
                container.CloseComponent();
              }));
              card.AddComponentReferenceCapture(228, value => _clkCredentialsContainer = (MContainer)value);
              card.CloseComponent();
            }));
            clkTab.CloseComponent();
          }));
          items.CloseComponent();
        }));
        main.CloseComponent();

        // One dialog serves both tabs. formChanged goes to mFormChange and DeleteChanged goes to
        // mDeleteChange.
        main.OpenComponent<ComDialogCredential>(230);
        main.AddComponentParameter(231, "formChanged", EventCallback.Factory.Create<ModelUserCredential>(this, mFormChange));
        main.AddComponentParameter(232, "DeleteChanged", EventCallback.Factory.Create(this, mDeleteChange));
        main.AddComponentReferenceCapture(233, value => refComDialogCredential = (ComDialogCredential)value);
        main.CloseComponent();
      }));
      __builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that enumerates the list when it renders, not when it is created, so it
    /// always shows the list's current contents. Every row reuses the same sequence numbers and no
    /// key is set, so rows are matched by position between renders.
    /// </summary>
    private RenderFragment CredentialItems(List<DtoUserCredential> credentials, bool showOwner) => list =>
    {
      foreach (var credential in credentials)
      {
        list.OpenComponent<MListItem>(0);
        list.AddComponentParameter(1, "Class", "bb-1");
        // The lambda captures this iteration's credential, so each row opens the dialog with its
        // own Id.
        list.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => refComDialogCredential.mOpen(credential.Id)));
        list.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
          item.OpenComponent<MListItemAvatar>(4);
          item.AddComponentParameter(5, "Size", (StringNumber)"22px");
          item.AddAttribute(6, "ChildContent", IdTypeIcon(credential.IdType));
          item.CloseComponent();

          item.OpenComponent<MListItemContent>(7);
          item.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
          {
            content.OpenComponent<MListItemTitle>(9);
            content.AddComponentParameter(10, "Style", "font-size:12px;");
            content.AddAttribute(11, "ChildContent", (RenderFragment)(title =>
            {
              title.AddContent(12, credential.Name);
              // Owner label, second list only. IsOutUser wins first. Next, an internal owner whose
              // UserName equals the signed-in user's gets the self marker. Otherwise the owner's
              // UserName is shown in brackets, for example " [abc]", with empty brackets when
              // InternalUser is null.
              if (showOwner)
              {
                title.OpenElement(13, "span");
                title.AddAttribute(14, "class", "grey--text  text--darken-1 ml-2");
                if (credential.IsOutUser)
                {
                  title.AddMarkupContent(15, "<span>[外部]</span>");
                }
                else if (credential.InternalUser != null && credential.InternalUser.UserName == userInfo.UserName)
                {
                  title.AddMarkupContent(16, "<span>[本人]</span>");
                }
                else
                {
                  title.OpenElement(17, "span");
                  title.AddContent(18, " [");
                  title.AddContent(19, credential.InternalUser?.UserName);
                  title.AddContent(20, "]");
                  title.CloseElement();
                }
                title.CloseElement();
              }
            }));
            content.CloseComponent();

            content.OpenComponent<MListItemSubtitle>(21);
            content.AddAttribute(22, "ChildContent", (RenderFragment)(subtitle =>
            {
              // For any IdType other than 身份证 the enum name is prefixed, so 护照 gives "护照 :"; for
              // 身份证 the prefix is an empty string.
              subtitle.AddContent(23, credential.IdType != EnumIDType.身份证 ? credential.IdType.ToString() + " :" : "");
              subtitle.AddContent(24, "  ");
              subtitle.OpenComponent<ComPartHidden>(25);
              subtitle.AddComponentParameter(26, "Content", credential.IdNo);
              subtitle.CloseComponent();
            }));
            content.CloseComponent();
          }));
          item.CloseComponent();

          item.OpenComponent<MListItemAction>(27);
          item.AddAttribute(28, "ChildContent", (RenderFragment)(action =>
          {
            action.OpenComponent<MIcon>(29);
            action.AddComponentParameter(30, "Color", "grey lighten-1");
            action.AddComponentParameter(31, "XSmall", true);
            action.AddAttribute(32, "ChildContent", TextContent("mdi-chevron-right"));
            action.CloseComponent();
          }));
          item.CloseComponent();
        }));
        list.CloseComponent();
      }
    };

    /// <summary>
    /// Picks the avatar icon by IdType: 身份证 and 护照 each get their own icon, and every other value
    /// falls back to mdi-account-outline.
    /// </summary>
    private static RenderFragment IdTypeIcon(EnumIDType idType) => avatar =>
    {
      var icon = idType == EnumIDType.身份证 ? "mdi-card-account-details"
        : idType == EnumIDType.护照 ? "mdi-passport"
        : "mdi-account-outline";
      avatar.OpenComponent<MIcon>(0);
      avatar.AddComponentParameter(1, "Class", "grey lighten-1");
      avatar.AddComponentParameter(2, "Dark", true);
      avatar.AddComponentParameter(3, "XSmall", true);
      avatar.AddAttribute(4, "ChildContent", TextContent(icon));
      avatar.CloseComponent();
    };

    /// <summary>
    /// MInfiniteScroll calls this with its own load function; clicking the button runs that
    /// function through an EventCallback, so the page re-renders afterwards.
    /// </summary>
    private RenderFragment LoadMoreButton(Func<Task> load) => more =>
    {
      more.OpenComponent<MButton>(0);
      more.AddComponentParameter(1, "Text", true);
      more.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, load));
      more.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(4, "加载更多")));
      more.CloseComponent();
    };

    /// <summary>
    /// Helper that wraps plain text as a fragment, used for icon names.
    /// </summary>
    private static RenderFragment TextContent(string text) => builder => builder.AddContent(0, text);

    private DateTime myInfiniteScrollKey { get; set; }
    private DateTime clkInfiniteScrollKey { get; set; }
    /// <summary>
    /// The next 1-based page to request. It advances only after a non-empty page arrives.
    /// </summary>
    int myPageNum = 1;
    int clkPageNum = 1;
    /// <summary>
    /// Search text sent with every request for the second list; it starts empty.
    /// </summary>
    string clkQuery = "";

    /// <summary>
    /// Reloads the user info each time parameters are set.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
      userInfo = await _userSvc.GetUserInfo(false);
    }
    protected override void OnInitialized()
    {
      // Runs once, before the first render.
      StatusBarHelper.SetGrayBar();
      base.OnInitialized();
    }

    #region my CredentialList
    MContainer _myCredentialsContainer = null;
    MInfiniteScroll _myScroll = null;
    /// <summary>
    /// Loads the next page of the signed-in user's credentials. For example, page 3 returns 4
    /// items, so the status is Ok, the items are appended and myPageNum becomes 4. Page 4 then
    /// returns 0 items, so the status is Empty and myPageNum stays 4.
    /// </summary>
    private async Task mMyCredentialsLoad(InfiniteScrollLoadEventArgs args)
    {
      // The first load can come before OnParametersSetAsync has the user (no cached user info).
      userInfo ??= await _userSvc.GetUserInfo(false);
      // Passes the user's Id for both id arguments and no query text, with a page size of 10.
      var resData = await _userApi.GetCredentialsList(userInfo.Id, userInfo.Id, null, myPageNum, 10);
      // A failed call returns without setting args.Status or advancing the page, so the same page
      // is requested again next time.
      if (resData.Success == false) return;
      var list = resData.Dto.List;
      // Empty tells the scroll there is nothing more to load; Ok lets it ask again.
      args.Status = (list.Count == 0) ? InfiniteScrollLoadStatus.Empty : InfiniteScrollLoadStatus.Ok;
      if (list.Count <= 0) return;
      myCredentials.AddRange(list);
      myPageNum++;
    }
    #endregion

    #region Clk CredentialList
    MContainer _clkCredentialsContainer = null;
    MInfiniteScroll _clkScroll = null;
    private async Task mCLKCredentialsLoad(InfiniteScrollLoadEventArgs args)
    {
      // Same lazy fallback as the first list, since the scroll can ask for data before
      // OnParametersSetAsync finishes.
      userInfo ??= await _userSvc.GetUserInfo(false);
      // Unlike the first list, passes null as the second id and sends clkQuery as the search text.
      var resData = await _userApi.GetCredentialsList(userInfo.Id, null, clkQuery, clkPageNum, 10);
      if (resData.Success == false) return;
      var list = resData.Dto.List;
      args.Status = (list.Count == 0) ? InfiniteScrollLoadStatus.Empty : InfiniteScrollLoadStatus.Ok;
      if (list.Count <= 0) return;
      clkCredentials.AddRange(list);
      clkPageNum++;
    }
    #endregion

    /// <summary>
    /// Called after the dialog saves. With an Id, it copies the edited fields onto the first row
    /// with that Id in myCredentials. Only if none is found does it look in clkCredentials, so a
    /// credential in both lists is patched only in the first. Without an Id, it resets both lists
    /// so the new record appears on reload.
    /// </summary>
    private void mFormChange(ModelUserCredential model)
    {
      if (model.Id.HasValue)
      {
      // The row object is changed in place, and the EventCallback re-renders the page afterwards,
      // so no reload is needed for edits.
      var myCredential = myCredentials.Where(q => q.Id == model.Id).FirstOrDefault();
      if (myCredential != null)
      {
        myCredential.Surname = model.Surname;
        myCredential.GivenName = model.GivenName;
        myCredential.IdType = model.IdType;
        // The model exposes IdNO, while the list DTO exposes IdNo.
        myCredential.IdNo = model.IdNO;
        myCredential.Name = model.Name;
      }else{
        var clkCredential = clkCredentials.Where(q => q.Id == model.Id).FirstOrDefault();
        if (clkCredential != null)
        {
          clkCredential.Surname = model.Surname;
          clkCredential.GivenName = model.GivenName;
          clkCredential.IdType = model.IdType;
          clkCredential.IdNo = model.IdNO;
          clkCredential.Name = model.Name;
        }
      }
      }else{
      myFilter();
      clkFilter();
      }
    }

    /// <summary>
    /// A deleted row could be in either list, so both lists are reset and reloaded.
    /// </summary>
    private void mDeleteChange()
    {
      myFilter();
      clkFilter();
    }

    /// <summary>
    /// Resets in three steps: page back to 1, rows cleared, and a new key. The new key makes the
    /// next render recreate the scroll, which then requests page 1 again.
    /// </summary>
    void myFilter()
    {
      myPageNum = 1;
      myCredentials.Clear();
      myInfiniteScrollKey = DateTime.Now;
    }
    /// <summary>
    /// Same reset for the second list. The next load uses whatever clkQuery holds at that moment.
    /// </summary>
    void clkFilter()
    {
      clkPageNum = 1;
      clkCredentials.Clear();
      clkInfiniteScrollKey = DateTime.Now;
    }
  }
}
