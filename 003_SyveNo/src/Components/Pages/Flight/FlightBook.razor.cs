/*
 * Renders the flight booking page for the routes and fares already chosen in FlightStateContainer,
 * and submits them as one order. BuildRenderTree and its Render* helpers build the whole UI by
 * hand from flightState.SearchRq, flightState.SearchRss, form and a few view flags.
 * OnParametersSetAsync loads the user, fills the contact fields and creates one fare entry per
 * route in form.Fares. Passenger edits, removals and reselection go through mPassengerInfoChange,
 * mMinusPassenger and mPassengersChanged, which recompute standards and approvalRequired.
 * Submitting runs mValid, then opens a confirm dialog whose confirm button runs mBook: approval
 * rule lookup, request signing, booking and navigation to the new order.
 */
using BlazorComponent;
using Commom;
using Common;
using MiroNex.Order;
using SyveNo.Components.Pages.Flight.Com;
using SyveNo.Components.Pages.Flight.Helper;
using SyveNo.Components.Shared.Basic;
using SyveNo.Components.Shared.Com;
using SyveNo.Components.Shared.Form;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Dtos.DM.Extend;
using Shares.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SyveNo.Components.Pages.Flight
{
    /// <summary>
    /// The route only matches when the last segment parses as a Guid, which then binds to the patch
    /// parameter.
    /// </summary>
    [Authorize]
    [Route("/flight-book/{patch:guid}")]
    public class FlightBook : ComponentBase, IDisposable
    {
        /// <summary>
        /// PrePage is checked in OnParametersSetAsync, and OnChange is subscribed in OnInitialized
        /// so that any change re-renders this page.
        /// </summary>
        [Inject] PageStateContainer pageState { get; set; }
        [Inject] ClientApi.Order.FlightStandardApi _flightStandardApi { get; set; }
        [Inject] ClientApi.Config.BasicConfigApi _basicConfigApi { get; set; }
        [Inject] NavigationManager _navManager { get; set; }
        [Inject] ClientApi.Order.SignApi _signApi { get; set; }
        [Inject] IPopupService _popSvc { get; set; }
        [Inject] OrderApi _orderApi { get; set; }
        [Inject] UserService _userSvc { get; set; }
        [Inject] IJSRuntime _js { get; set; }
        /// <summary>
        /// Shared flight state: SearchRq holds the passengers and travel mode, SearchRss holds one
        /// search result per route with its selected route and fare, and ControlInfo holds the
        /// travel policy flags. This page reads all three and changes SearchRq.Passengers directly.
        /// </summary>
        [Inject] FlightStateContainer flightState { get; set; }
        [Inject] ClientApi.Order.ApprovalApi _approvalApi { get; set; }
        [Parameter] public Guid patch { get; set; }
        /// <summary>
        /// Set by reference capture during rendering, so it stays null until the first render
        /// finishes; the add-passenger button reaches it through ?. for that reason.
        /// </summary>
        ComUsersSelector refComUsersSelector;
        /// <summary>
        /// Two-way bound to the fare detail MBottomSheet; the 明细 link in the footer sets it to
        /// true, and the sheet's ValueChanged sets it back when it closes.
        /// </summary>
        bool fareBottomSheet;
        /// <summary>
        /// Null until OnParametersSetAsync loads it. While it is null the footer is not rendered
        /// and RenderBookContent shows only a retry message in place of the travel, contact and
        /// policy sections.
        /// </summary>
        private ModelUserInfo userInfo;
        /// <summary>
        /// 提交订单的表单
        /// </summary>
        private ModelFlightOrderBook form { get; set; } = new ModelFlightOrderBook();
        /// <summary>
        /// Opened only by mToConfirmBookInfo after mValid passes; the cancel button or the dialog's
        /// ValueChanged closes it again.
        /// </summary>
        bool bookConfirmDialog;
        /// <summary>
        /// Order total shown in the footer and in the fare detail sheet. It is recomputed on every
        /// read, so it always follows the current passengers and selected fares.
        /// </summary>
        private decimal total
        {
            get
            {
                decimal t = 0;
                // When SearchRss is null the loop does not run and the total is 0.
                flightState.SearchRss?.ForEach(rs =>
                {
                    // Per route: fare amount plus the first CN tax, the first YQ tax and the
                    // service fee, where each missing value counts as 0. The sum is multiplied by
                    // the number of 成人 passengers only. Example: TotalAmount 1000, CN 50, no YQ
                    // entry, ServiceFee 20 and two 成人 passengers give (1000 + 50 + 0 + 20) × 2 =
                    // 2140 for that route.
                    t += ((rs.SelectedRouteAndFare?.SelectedFare?.TotalAmount ?? 0) + (rs.SelectedRouteAndFare?.SelectedFare?.TotalTaxes?.Where(q => q.Code == "CN")?.FirstOrDefault()?.Amount ?? 0) + (rs.SelectedRouteAndFare?.SelectedFare?.TotalTaxes?.Where(q => q.Code == "YQ")?.FirstOrDefault()?.Amount ?? 0) + (rs.SelectedRouteAndFare?.SelectedFare?.ServiceFee ?? 0)) * flightState.SearchRq.Passengers.Where(q => q.PassengerType == EnumPassengerType.成人).Count();
                });
                return t;


            }
        }
        /// <summary>
        /// Captured at render time; the policy link calls Show on it to open the article dialog.
        /// </summary>
        DialogArticle refDialogArticle;
        /// <summary>
        /// Starts as true, so personal travel, or a page where no standard lookup has run yet, is
        /// not blocked. mPassengersChanged overwrites it after each lookup round, and mValid
        /// refuses business bookings while it is false.
        /// </summary>
        private bool taskSuccess = true;

        /// <summary>
        /// Builds the page by hand in the form the Razor compiler would produce. Each sequence
        /// number is a fixed constant for its call site, which lets the renderer diff frames
        /// between renders. Reusing the same number inside a loop is expected, but a number must
        /// never depend on runtime data. Top-level order: toolbar, edit form, article dialog, fare
        /// rules sheet, fare detail sheet.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MToolbar>(0);
            builder.AddComponentParameter(1, "Dark", true);
            builder.AddComponentParameter(2, "Color", "primary");
            builder.AddComponentParameter(3, "Dense", true);
            builder.AddComponentParameter(4, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderToolbar);
            builder.CloseComponent();

            builder.OpenComponent<EditForm>(6);
            builder.AddComponentParameter(7, "Model", form);
            // The EditContext argument is ignored and RenderForm reads the form field directly.
            // Because Model is form, the DataAnnotationsValidator rendered in RenderMain validates
            // that object.
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();

            builder.OpenComponent<DialogArticle>(9);
            // The captured instance is assigned after this render pass, so handlers can use it but
            // render code that runs earlier cannot.
            builder.AddComponentReferenceCapture(10, value => refDialogArticle = (DialogArticle)value);
            builder.CloseComponent();

            builder.OpenComponent<ComFareRulesBottomSheet>(11);
            builder.AddComponentReferenceCapture(12, value => refComFareRulesBottomSheet = (ComFareRulesBottomSheet)value);
            builder.CloseComponent();

            builder.OpenComponent<MBottomSheet>(13);
            builder.AddComponentParameter(14, "Value", fareBottomSheet);
            // Writing the value back keeps fareBottomSheet in sync when the sheet is closed by the
            // user, so the 明细 link can open it again.
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { fareBottomSheet = value; }));
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)RenderFareDetails);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps plain text in a RenderFragment. AddContent encodes the text, so it is never
        /// treated as markup.
        /// </summary>
        static RenderFragment TextContent(string text) => textBuilder => textBuilder.AddContent(0, text);

        /// <summary>
        /// Renders an MIcon whose child text is the icon name. Color is only passed when it is
        /// given, so MIcon keeps its own default when color is null.
        /// </summary>
        static RenderFragment IconContent(string icon, string color = null) => iconBuilder =>
        {
            iconBuilder.OpenComponent<MIcon>(0);
            if (color != null)
            {
                iconBuilder.AddComponentParameter(1, "Color", color);
            }
            iconBuilder.AddComponentParameter(2, "ChildContent", TextContent(icon));
            iconBuilder.CloseComponent();
        };

        void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MButton>(0);
            builder.AddComponentParameter(1, "Icon", true);
            // mBack goes back through the browser history with JS interop, rather than navigating
            // to a fixed route.
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, mBack));
            builder.AddComponentParameter(3, "ChildContent", IconContent("mdi-chevron-left"));
            builder.CloseComponent();
            builder.OpenComponent<MSpacer>(4);
            builder.CloseComponent();
            builder.OpenComponent<MToolbarTitle>(5);
            builder.AddComponentParameter(6, "ChildContent", TextContent("填写订单"));
            builder.CloseComponent();
            builder.OpenComponent<MSpacer>(7);
            builder.CloseComponent();
            builder.OpenComponent<MButton>(8);
            builder.AddComponentParameter(9, "Icon", true);
            // The close button links to the site root and leaves the booking flow.
            builder.AddComponentParameter(10, "Href", "/");
            builder.AddComponentParameter(11, "ChildContent", IconContent("mdi-close-circle-outline"));
            builder.CloseComponent();
        }

        void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MMain>(0);
            // Gives the main area a fixed height equal to the viewport minus 106px and scrolls
            // inside it, so the app footer with the total stays visible.
            builder.AddComponentParameter(1, "style", "height: calc(100vh - 106px); overflow-y: scroll;  ");
            builder.AddComponentParameter(2, "Class", "main-dmblue-bg");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderMain);
            builder.CloseComponent();

            // The footer with the total and the submit button appears only after the user has
            // loaded, so an order cannot be submitted before OnParametersSetAsync has filled in
            // the form.
            if (userInfo != null)
            {
                builder.OpenComponent<MFooter>(4);
                builder.AddComponentParameter(5, "App", true);
                builder.AddComponentParameter(6, "Color", "#fff");
                builder.AddComponentParameter(7, "Class", "FooterShadow");
                builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderFooter);
                builder.CloseComponent();
            }

            builder.OpenComponent<MDialog>(9);
            builder.AddComponentParameter(10, "Scrollable", true);
            // bookConfirmDialog drives the confirm dialog; its ValueChanged writes the value back
            // when the dialog is dismissed.
            builder.AddComponentParameter(11, "Value", bookConfirmDialog);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { bookConfirmDialog = value; }));
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderBookConfirmDialog);
            builder.CloseComponent();
        }

        /// <summary>
        /// The validators sit inside the EditForm, after the booking content, and pick up the form
        /// model through the cascaded EditContext. ComPassenger is the passenger editor; edits come
        /// back through mPassengerInfoChange.
        /// </summary>
        void RenderMain(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MContainer>(0);
            builder.AddComponentParameter(1, "Class", "mt-0 pt-0 containerFlightCard");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderBookContent);
            builder.CloseComponent();

            builder.OpenComponent<DataAnnotationsValidator>(3);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(4);
            builder.CloseComponent();

            builder.OpenComponent<ComPassenger>(5);
            builder.AddComponentParameter(6, "formChanged", EventCallback.Factory.Create<ModelPassengerEdit>(this, mPassengerInfoChange));
            builder.AddComponentReferenceCapture(7, value => refComPassenger = (ComPassenger)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out, in this order: one card per route, the passenger card, a hidden passenger
        /// selector, then either a message card when no user is loaded or the business travel card,
        /// the contact card and the policy checkbox.
        /// </summary>
        void RenderBookContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            if (flightState.SearchRss != null)
            {
                int routeCount = flightState.SearchRss.Count;
                int routeIndex = 0;
                foreach (var oneRoute in flightState.SearchRss)
                {
                    routeIndex++;
                    // ri is a copy per iteration because the card's child fragment runs later,
                    // during the MCard render. Capturing routeIndex itself would show its final
                    // value on every card; with three routes, all three cards would read 3.
                    int ri = routeIndex;
                    builder.OpenComponent<MCard>(1);
                    builder.AddComponentParameter(2, "Elevation", (StringNumber)0);
                    builder.AddComponentParameter(3, "Class", "flightCard");
                    builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(card => RenderRouteCard(card, oneRoute, ri, routeCount)));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();

            builder.OpenComponent<MCard>(5);
            builder.AddComponentParameter(6, "Class", "BookCard mt-4");
            builder.AddComponentParameter(7, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderPassengerCard);
            builder.CloseComponent();

            // The selector is hidden and only opened through mOpen from the passenger card's add
            // button. valueChanged replaces SearchRq.Passengers with the chosen list, and onDone
            // then runs mPassengersChanged to load standards for the new list.
            builder.OpenComponent<ComUsersSelector>(9);
            builder.AddComponentParameter(10, "travelMode", flightState.SearchRq.TravelMode);
            builder.AddComponentParameter(11, "hide", true);
            builder.AddComponentParameter(12, "onDone", EventCallback.Factory.Create(this, mPassengersChanged));
            builder.AddComponentParameter(13, "value", flightState.SearchRq.Passengers);
            builder.AddComponentParameter(14, "valueChanged", EventCallback.Factory.Create<List<ModelFlightPassenger>>(this, value => { flightState.SearchRq.Passengers = value; }));
            builder.AddComponentReferenceCapture(15, value => refComUsersSelector = (ComUsersSelector)value);
            builder.CloseComponent();

            // Without a loaded user the travel, contact and policy sections are not built at all,
            // and only this message card appears after the passenger card.
            if (userInfo == null)
            {
                RenderBookCard(builder, "差旅信息", message => message.AddContent(0, "未获取到用户信息，请稍后重试"));
                return;
            }

            if (flightState.SearchRq.TravelMode == EnumTravelMode.因公)
            {
                // The same rule that mApprovalRequired stores in approvalRequired, computed inline
                // here to mark the approval row as required. Example: display on, number required,
                // designate-user off gives true. With designate-user on, it is true only if the
                // booker must give a trip number and some passenger has no UserControl or must
                // give one.
                bool approvalNoRequired = flightState.SearchRq.TravelMode == EnumTravelMode.因公 && flightState.ControlInfo.businessTripNumberDisplay &&
                                    (flightState.ControlInfo.BusinessTripNumberRequired && !flightState.ControlInfo.BusinessTripRequiredDesignateUser
                                    || (flightState.ControlInfo.BusinessTripNumberRequired && flightState.ControlInfo.BusinessTripRequiredDesignateUser &&
                                    userInfo.UserControl.BookerRequiredBusinessTrip && flightState.SearchRq.Passengers.Any(q => q.UserControl == null || q.UserControl.TravelerRequiredBusinessTrip)));
                RenderBookCard(builder, "差旅信息", rows => RenderTravelInfo(rows, approvalNoRequired));
            }

            RenderBookCard(builder, "联系人信息", RenderContactInfo);

            builder.OpenComponent<SCheck>(16);
            builder.AddComponentParameter(17, "Class", "mt-5");
            builder.AddComponentParameter(18, "value", form.IsReadAllPolicy);
            builder.AddComponentParameter(19, "valueChanged", EventCallback.Factory.Create<bool>(this, value => { form.IsReadAllPolicy = value; }));
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)RenderPolicyText);
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the passenger list with an add button in the title. The add button opens the
        /// hidden ComUsersSelector.
        /// </summary>
        void RenderPassengerCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MCardTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddMarkupContent(0, "乘机人信息");
                title.OpenComponent<MSpacer>(1);
                title.CloseComponent();
                title.OpenComponent<MButton>(2);
                title.AddComponentParameter(3, "Icon", true);
                title.AddComponentParameter(4, "Small", true);
                title.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { refComUsersSelector?.mOpen(); }));
                title.AddComponentParameter(6, "ChildContent", IconContent("mdi-account-multiple-plus", "primary"));
                title.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MCardText>(2);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(text =>
            {
                // Passengers are numbered from 1 in list order. An empty or null list shows the
                // ComEmpty prompt in their place.
                if (flightState.SearchRq.Passengers != null && flightState.SearchRq.Passengers.Count > 0)
                {
                    int index = 1;
                    foreach (var passenger in flightState.SearchRq.Passengers)
                    {
                        text.OpenComponent<ComPassengerRow>(0);
                        text.AddComponentParameter(1, "passenger", passenger);
                        text.AddComponentParameter(2, "PassengerIndex", index++);
                        // SearchRss.Count is read without a null check, so this card expects the
                        // route list to be present whenever passengers are shown.
                        text.AddComponentParameter(3, "RouteCount", flightState.SearchRss.Count);
                        text.AddComponentParameter(4, "refComPassenger", refComPassenger);
                        // The foreach variable is a fresh variable per iteration, so each row's
                        // minus handler removes its own passenger.
                        text.AddComponentParameter(5, "OnMinusPassenger", EventCallback.Factory.Create<MouseEventArgs>(this, () => { mMinusPassenger(passenger); }));
                        text.CloseComponent();
                    }
                }
                else
                {
                    text.OpenComponent<ComEmpty>(6);
                    text.AddComponentParameter(7, "Title", "请选择待出行乘机人");
                    text.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared card frame: a title plus a container that renders the given content. It is used
        /// for the travel information and contact sections.
        /// </summary>
        void RenderBookCard(RenderTreeBuilder builder, string title, RenderFragment content)
        {
            builder.OpenComponent<MCard>(0);
            builder.AddComponentParameter(1, "Class", "BookCard mt-4");
            builder.AddComponentParameter(2, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MCardTitle>(4);
                card.AddComponentParameter(5, "ChildContent", TextContent(title));
                card.CloseComponent();
                card.OpenComponent<MContainer>(6);
                card.AddComponentParameter(7, "Class", "pt-0 SFormRowContainer");
                card.AddComponentParameter(8, "ChildContent", content);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// When required is null the parameter is not passed and SFormRow keeps its own default;
        /// the contact email row uses this.
        /// </summary>
        void RenderFormRow(RenderTreeBuilder builder, string label, bool? required, RenderFragment content)
        {
            builder.OpenComponent<SFormRow>(0);
            builder.AddComponentParameter(1, "label", label);
            builder.AddComponentParameter(2, "labelWidth", "80px");
            if (required.HasValue)
            {
                builder.AddComponentParameter(3, "required", required.Value);
            }
            builder.AddComponentParameter(4, "dense", true);
            builder.AddComponentParameter(5, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Pairs an InputText with a ValidationMessage that use the same valueExpression, so
        /// messages from the form's EditContext attach to that exact field. The disabled attribute
        /// is added only when disabled is true.
        /// </summary>
        void RenderInput(RenderTreeBuilder builder, string placeholder, string value, Action<string> setter, Expression<Func<string>> valueExpression, bool disabled = false)
        {
            builder.OpenComponent<InputText>(0);
            builder.AddComponentParameter(1, "placeholder", placeholder);
            if (disabled)
            {
                builder.AddComponentParameter(2, "disabled", "true");
            }
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(6);
            builder.AddComponentParameter(7, "For", valueExpression);
            builder.CloseComponent();
        }

        void RenderTravelInfo(RenderTreeBuilder builder, bool approvalNoRequired)
        {
            // The approval number input is rendered disabled, so its value comes only from
            // SearchRq.Approval, copied in OnParametersSetAsync. Only the placeholder changes when
            // the number is required.
            if (flightState.ControlInfo.businessTripNumberDisplay)
            {
                RenderFormRow(builder, "申请单", approvalNoRequired, input =>
                    RenderInput(input, approvalNoRequired ? "申请单号必填" : "申请单号", form.ApprovalNo, value => form.ApprovalNo = value, () => form.ApprovalNo, true));
            }
            // ViolationReasonControl "hide" removes the over-standard reason entirely; "required"
            // marks it required, and mValid then enforces the same value.
            if (flightState.ControlInfo.ViolationReasonControl != "hide")
            {
                // The reason picker only appears when some passenger has at least one
                // over-standard entry. OverStandards is read without a null check, so every
                // passenger needs a list here.
                if (flightState.SearchRq.Passengers.Any(q => q.OverStandards.Count > 0))
                {
                    builder.OpenComponent<SBasicConfigKVBottomSelect>(0);
                    builder.AddComponentParameter(1, "Label", "超标原因");
                    builder.AddComponentParameter(2, "Dense", true);
                    builder.AddComponentParameter(3, "Placeholder", "请选择超标原因");
                    builder.AddComponentParameter(4, "LabelWidth", "80px");
                    builder.AddComponentParameter(5, "BasicConfigKey", "jpwbyy");
                    builder.AddComponentParameter(6, "Required", flightState.ControlInfo.ViolationReasonControl == "required");
                    builder.AddComponentParameter(7, "value", form.OverStandardReasonValue);
                    builder.AddComponentParameter(8, "valueChanged", EventCallback.Factory.Create<string>(this, value => { form.OverStandardReasonValue = value; }));
                    builder.CloseComponent();
                    // The free-text reason is shown only for the choice 其他, which matches the
                    // check in mValid that requires OverStandardReason in that case.
                    if (form.OverStandardReasonValue == "其他")
                    {
                        RenderFormRow(builder, "其他原因", flightState.ControlInfo.ViolationReasonControl == "required", input =>
                            RenderInput(input, "预订超标产品的原因", form.OverStandardReason, value => form.OverStandardReason = value, () => form.OverStandardReason));
                    }
                }
            }
        }

        /// <summary>
        /// Name and mobile are marked required, and mValid rejects blank values for both. The email
        /// row passes null, so no required flag is sent for it.
        /// </summary>
        void RenderContactInfo(RenderTreeBuilder builder)
        {
            RenderFormRow(builder, "姓名", true, input =>
                RenderInput(input, "联系人姓名", form.ContactName, value => form.ContactName = value, () => form.ContactName));
            RenderFormRow(builder, "手机", true, input =>
                RenderInput(input, "联系人手机", form.ContactMobile, value => form.ContactMobile = value, () => form.ContactMobile));
            RenderFormRow(builder, "邮箱", null, input =>
                RenderInput(input, "联系人邮箱", form.ContactEmail, value => form.ContactEmail = value, () => form.ContactEmail));
        }

        /// <summary>
        /// Checkbox label. Only the first link has a handler, which opens DialogArticle with a
        /// title and a page address; the other anchors are static markup.
        /// </summary>
        void RenderPolicyText(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "\r\n                我已确认乘客信息，已认真阅读并同意遵守 \r\n                退改签及行李规则\r\n                及\r\n                    ");
            builder.OpenElement(1, "a");
            builder.AddAttribute(2, "href", "javascript:void(0)");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // refDialogArticle is captured on the first render, before any click can reach
                // this handler.
                refDialogArticle.Show("中华人民共和国交通运输部令", "https://www.gov.cn/gongbao/content/2021/content_5605108.htm");
            }));
            builder.AddMarkupContent(4, "《中华人民共和国交通运输部令》");
            builder.CloseElement();
            builder.AddMarkupContent(5, "、\r\n                ");
            builder.AddMarkupContent(6, "<a target=\"_blank\" href=\"#\">航司旅客、行李运输条件</a>、\r\n                ");
            builder.AddMarkupContent(7, "<a target=\"_blank\" href=\"#\">中华人民共和国民用航空法</a>、\r\n                ");
            builder.AddMarkupContent(8, "<a target=\"_blank\" href=\"#\">危险品规定</a>");
        }

        /// <summary>
        /// Wraps one route's flight list and selected fare in a box container.
        /// </summary>
        void RenderRouteCard(RenderTreeBuilder builder, FlightSearchRsModel oneRoute, int ri, int routeCount)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "box");
            builder.OpenComponent<MContainer>(2);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => RenderRouteFlights(content, oneRoute, ri, routeCount)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Chooses the route label. Example: one route gives 单程. Two routes where the first arrives
        /// in the city the second departs from give 去程 for ri 1 and 回程 for ri 2. Any other case,
        /// such as three routes, gives 第2程 for ri 2.
        /// </summary>
        void RenderRouteLabel(RenderTreeBuilder builder, int ri, int routeCount)
        {
            if (routeCount == 1)
            {
                builder.AddMarkupContent(0, "<span>单程</span>");
                return;
            }
            // The return-trip check compares CityCode values through ?., so two routes with
            // missing Arrive and Departure data also compare equal (null == null) and are labelled
            // 去程 and 回程.
            if (routeCount == 2 && flightState.SearchRss[0].Arrive?.CityCode == flightState.SearchRss[1].Departure?.CityCode)
            {
                if (ri == 1)
                {
                    builder.AddMarkupContent(1, "<span>去程</span>");
                    return;
                }
                builder.AddMarkupContent(2, "<span>回程</span>");
                return;
            }
            builder.OpenElement(3, "span");
            builder.AddMarkupContent(4, "第");
            builder.AddContent(5, ri);
            builder.AddMarkupContent(6, "程");
            builder.CloseElement();
        }

        void RenderRouteFlights(RenderTreeBuilder builder, FlightSearchRsModel oneRoute, int ri, int routeCount)
        {
            // A route with no selected route renders nothing, and its fare box and rules button
            // are skipped as well.
            if (oneRoute.SelectedRouteAndFare?.SelectedRoute == null)
            {
                return;
            }
            var flights = oneRoute.SelectedRouteAndFare.SelectedRoute.Flights;
            int flightIndex = 0;
            // flightCount drives the label chip's corner style; with more than one flight the
            // label chip joins the 中转 chip on its right edge.
            int flightCount = flights.Count();
            foreach (var flight in flights)
            {
                flightIndex++;
                // segment is the 1-based flight position, copied so the chip fragment that renders
                // later shows the right number.
                int segment = flightIndex;
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "oneFlight");

                builder.OpenElement(2, "div");
                builder.OpenElement(3, "span");
                builder.AddAttribute(4, "class", "mr-2");
                builder.OpenComponent<MChip>(5);
                builder.AddComponentParameter(6, "Dark", true);
                builder.AddComponentParameter(7, "Color", "orange");
                builder.AddComponentParameter(8, "XSmall", true);
                builder.AddComponentParameter(9, "Style", flightCount <= 1 ? "padding:0 3px;border-radius:3px;" : "padding:0 3px;border-radius:3px 0 0 3px;");
                builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(label => RenderRouteLabel(label, ri, routeCount)));
                builder.CloseComponent();
                // The 中转 chip only appears on routes that have more than one flight.
                if (flights?.Count > 1)
                {
                    builder.OpenComponent<MChip>(11);
                    builder.AddComponentParameter(12, "Outlined", true);
                    builder.AddComponentParameter(13, "Small", true);
                    builder.AddComponentParameter(14, "Style", "padding:0 3px;border-radius:0 3px 3px 0; margin-left:0; margin-right:10px; background:#fff;");
                    builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(chip =>
                    {
                        chip.AddMarkupContent(0, "中转 第");
                        chip.AddContent(1, segment);
                        chip.AddMarkupContent(2, "段");
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "whiteTransparentBg");
                builder.OpenElement(18, "b");
                builder.AddContent(19, flight.DepartureTime.ToString("MM月dd日"));
                builder.CloseElement();
                builder.OpenElement(20, "span");
                builder.AddAttribute(21, "style", "color:#999;");
                builder.AddContent(22, DateHelper.ToChineseString(flight.DepartureTime.DayOfWeek));
                builder.CloseElement();
                builder.AddContent(23, " ");
                builder.OpenElement(24, "b");
                builder.AddContent(25, flight.DepartureCityName);
                builder.CloseElement();
                builder.AddContent(26, " - ");
                builder.OpenElement(27, "b");
                builder.AddContent(28, flight.ArrivalCityName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "content");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "style", "display:flex; margin-bottom:10px;");

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "departure");
                builder.OpenElement(35, "b");
                builder.AddAttribute(36, "class", "time whiteTransparentBg");
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "whiteTransparentBg");
                builder.AddContent(39, flight.DepartureTime.ToString("HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(40, "<br>");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "airport whiteTransparentBg");
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "whiteTransparentBg");
                // The "国际" part is removed from airport names to shorten them. The name must be
                // non-null, because Replace is called on it directly.
                builder.AddContent(45, flight.DepartureAirportName.Replace("国际", ""));
                builder.AddMarkupContent(46, " ");
                builder.AddContent(47, flight.DepartureTerminal);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "duration line-arrow");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "durationContent");
                // Direct flights show duration and distance (Tpm). One stop shows the total
                // duration, the stop city and the stop time. Two or more stops show only a 多次经停
                // note.
                if (flight.StopOver == null || flight.StopOver?.Count == 0)
                {
                    builder.OpenElement(52, "div");
                    builder.AddAttribute(53, "class", "direct");
                    builder.OpenElement(54, "span");
                    builder.AddAttribute(55, "class", "whiteTransparentBg");
                    builder.AddContent(56, flight.DurationName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "style", "margin-top:10px;");
                    builder.OpenElement(59, "span");
                    builder.AddAttribute(60, "class", "whiteTransparentBg");
                    builder.AddContent(61, flight.Tpm);
                    builder.AddMarkupContent(62, " 公里");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (flight.StopOver?.Count == 1)
                {
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "whiteTransparentBg");
                    builder.AddMarkupContent(65, "总");
                    builder.AddContent(66, flight.DurationName);
                    builder.CloseElement();
                    builder.OpenElement(67, "i");
                    builder.AddAttribute(68, "class", "whiteTransparentBg");
                    builder.AddContent(69, flight.StopOver?[0].StopCityName);
                    builder.AddMarkupContent(70, " 经停");
                    builder.CloseElement();
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "whiteTransparentBg");
                    builder.AddMarkupContent(73, "停");
                    builder.AddContent(74, flight.StopOver?[0].StopTimeName);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(75, "<i class=\"whiteTransparentBg\">多次经停</i>");
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "arrive");
                // When the arrival falls on a later day (dayOffset > 0), the arrival date and
                // weekday are shown above the time.
                if (flight.dayOffset > 0)
                {
                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, "class", "dayOfWeek");
                    builder.OpenElement(80, "span");
                    builder.AddAttribute(81, "class", "whiteTransparentBg");
                    builder.AddContent(82, flight.ArrivalTime.ToString("MM.dd"));
                    builder.AddContent(83, " ");
                    builder.AddContent(84, DateHelper.ToChineseString(flight.ArrivalTime.DayOfWeek));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(85, "b");
                builder.AddAttribute(86, "class", "time");
                builder.OpenElement(87, "span");
                builder.AddAttribute(88, "class", "whiteTransparentBg");
                builder.AddContent(89, flight.ArrivalTime.ToString("HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(90, "<br>");
                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "class", "airport");
                builder.OpenElement(93, "span");
                builder.AddAttribute(94, "class", "whiteTransparentBg");
                builder.AddContent(95, flight.ArrivalAirportName.Replace("国际", ""));
                builder.AddMarkupContent(96, " ");
                builder.AddContent(97, flight.ArrivalTerminal);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(98, "span");
                builder.AddAttribute(99, "class", "whiteTransparentBg grey--text text--darken-1");
                builder.OpenElement(100, "img");
                builder.AddAttribute(101, "src", flight.AirlineSrc);
                builder.AddAttribute(102, "class", "airlineSmallPic");
                builder.CloseElement();
                builder.AddContent(103, " ");
                builder.AddContent(104, flight.AirlineName);
                builder.AddMarkupContent(105, " <span></span> ");
                builder.AddContent(106, flight.FlightNumber);
                // A code-share flight also shows the operating airline and flight number taken
                // from CodeShareFlight.
                if (flight.CodeShareFlight != null)
                {
                    builder.AddMarkupContent(107, "<span> | </span>\r\n");
                    builder.AddMarkupContent(108, "<span class=\"share red--text text--lighten-3 ml-2\">共享航班</span>\r\n");
                    builder.OpenElement(109, "span");
                    builder.AddMarkupContent(110, "实际乘坐 ");
                    builder.AddContent(111, flight.CodeShareFlight.AirlineName);
                    builder.AddContent(112, " ");
                    builder.AddContent(113, flight.CodeShareFlight.FlightNumber);
                    builder.CloseElement();
                }
                builder.AddMarkupContent(114, "<span> | 机型:</span>\r\n");
                builder.AddContent(115, flight.AircraftModelDesc);
                builder.AddContent(116, " ");
                builder.AddMarkupContent(117, "<span> | </span>\r\n");
                builder.AddContent(118, flight.IsMeal ? "有餐" : "无餐");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // A transfer note goes between consecutive flights, not after the last one.
                // Example: with two flights, segment 1 gets the note and segment 2 does not. It
                // warns when the transfer airport changes and shows the stay time.
                if (segment != flights?.Count)
                {
                    builder.OpenElement(119, "div");
                    builder.AddAttribute(120, "class", "whiteTransparentBg");
                    builder.AddAttribute(121, "style", "background:rgba(200, 200, 200, .2); padding:5px; border-radius:5px; margin:20px 0; color:#555; font-size:10px; display:flex;");
                    builder.OpenElement(122, "div");
                    builder.AddAttribute(123, "style", "width:100%;");
                    builder.AddContent(124, flight.ArrivalCityName);
                    builder.AddMarkupContent(125, " 转机 |\r\n");
                    if (!flight.IsSameTransitAirport)
                    {
                        builder.AddMarkupContent(126, "<span class=\"tip\">不同机场转机</span> ");
                        builder.AddMarkupContent(127, "<span> | </span>");
                    }
                    builder.AddMarkupContent(128, "停留时间：");
                    builder.AddContent(129, flight.TransitDurationName);
                    builder.CloseElement();
                    builder.AddMarkupContent(130, "<div style=\"text-align:right; width:100px;\"></div>");
                    builder.CloseElement();
                }
            }

            // selectedFare may be null. Every read below goes through ?., so a missing fare shows
            // 0 for the taxes and the amount.
            var selectedFare = oneRoute.SelectedRouteAndFare.SelectedFare;
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "selectedFareBox");
            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "oneFare");

            builder.OpenElement(135, "div");
            builder.AddMarkupContent(136, "机建/燃油<br>");
            builder.OpenElement(137, "span");
            builder.AddAttribute(138, "class", "price");
            builder.AddMarkupContent(139, "￥");
            // The first CN tax entry is shown first and the first YQ tax entry second, each 0 when
            // absent; these are the same entries that total adds up.
            builder.AddContent(140, selectedFare?.TotalTaxes.FirstOrDefault(q => q.Code == "CN")?.Amount ?? 0);
            builder.AddMarkupContent(141, "\r\n/\r\n￥");
            builder.AddContent(142, selectedFare?.TotalTaxes.FirstOrDefault(q => q.Code == "YQ")?.Amount ?? 0);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(143, "div");
            builder.AddContent(144, selectedFare?.CabinLevelName);
            builder.AddContent(145, " ");
            // A MaxDiscount of 10 shows 全价, and other values show the number followed by 折.
            // Example: 8.5 shows 8.5折.
            builder.AddContent(146, selectedFare?.MaxDiscount == 10 ? "全价" : selectedFare?.MaxDiscount + "折");
            builder.AddMarkupContent(147, "<br>");
            builder.OpenElement(148, "span");
            builder.AddAttribute(149, "class", "price");
            builder.AddContent(150, selectedFare?.CabinCode);
            builder.AddMarkupContent(151, "舱 ￥ ");
            // Rounded to whole units with Math.Round's default banker's rounding. Example: 1234.5
            // shows 1234 and 1235.5 shows 1236.
            builder.AddContent(152, Math.Round(selectedFare?.TotalAmount ?? 0, 0));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(153, "div");
            builder.OpenComponent<MButton>(154);
            builder.AddComponentParameter(155, "Text", true);
            builder.AddComponentParameter(156, "Color", "primary");
            builder.AddComponentParameter(157, "Small", true);
            builder.AddComponentParameter(158, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Opens the fare rules sheet for this route's fare and flights. The handler
                // captures selectedFare and oneRoute from this render.
                refComFareRulesBottomSheet?.mShowRules(selectedFare, oneRoute.SelectedRouteAndFare.SelectedRoute.Flights);
            }));
            builder.AddComponentParameter(159, "ChildContent", TextContent("退改签及行李"));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sticky footer with the rounded total, a link that opens the fare detail sheet, and the
        /// submit button.
        /// </summary>
        void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "FlightBookFooter");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content");
            builder.AddMarkupContent(4, "<b>合计：</b>");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "price");
            builder.AddMarkupContent(7, "￥ ");
            builder.AddContent(8, Math.Round(total, 0));
            builder.CloseElement();
            builder.AddContent(9, " ");
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "ml-4");
            builder.AddAttribute(12, "style", "font-size:12px; color:#aaa;");
            // Setting the flag is enough, because the EventCallback re-renders the component and
            // MBottomSheet receives Value true.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { fareBottomSheet = true; }));
            builder.AddMarkupContent(14, "明细 ");
            builder.AddContent(15, IconContent("mdi-menu-down-outline"));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "button");
            builder.OpenComponent<MButton>(18);
            // Submit only validates and opens the confirm dialog. The order is sent later from the
            // dialog's confirm button.
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, mToConfirmBookInfo));
            builder.AddComponentParameter(20, "Rounded", true);
            builder.AddComponentParameter(21, "Color", "primary");
            builder.AddComponentParameter(22, "ChildContent", TextContent("提交订单"));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The confirm dialog lists the routes and passengers. Cancel only closes it; confirm runs
        /// mBook.
        /// </summary>
        void RenderBookConfirmDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MCard>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MCardTitle>(2);
                card.AddComponentParameter(3, "ChildContent", TextContent("预订前请确认信息"));
                card.CloseComponent();
                card.OpenComponent<MCardText>(4);
                card.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderBookConfirmContent);
                card.CloseComponent();
                card.OpenComponent<MDivider>(6);
                card.AddComponentParameter(7, "Class", "my-2");
                card.CloseComponent();
                card.OpenComponent<MCardActions>(8);
                card.AddComponentParameter(9, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenElement(10, "div");
                    actions.AddAttribute(11, "style", "text-align: center; width:100%; display:block;");
                    actions.OpenComponent<MButton>(12);
                    actions.AddComponentParameter(13, "Color", "blue darken-1");
                    actions.AddComponentParameter(14, "Text", true);
                    actions.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { bookConfirmDialog = false; }));
                    actions.AddComponentParameter(16, "ChildContent", TextContent("取消"));
                    actions.CloseComponent();
                    actions.OpenComponent<MButton>(17);
                    actions.AddComponentParameter(18, "Color", "primary");
                    actions.AddComponentParameter(19, "Rounded", true);
                    actions.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, mBook));
                    actions.AddComponentParameter(21, "Dark", true);
                    actions.AddComponentParameter(22, "Class", "ml-6");
                    actions.AddComponentParameter(23, "Small", true);
                    actions.AddComponentParameter(24, "Depressed", true);
                    actions.AddComponentParameter(25, "ChildContent", TextContent("确认"));
                    actions.CloseComponent();
                    actions.CloseElement();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Summary for the confirm dialog: per route the cities, cabin, weekday and departure time,
        /// flight numbers and notes for transfer, stop and code share, then each passenger's name,
        /// ID type and number.
        /// </summary>
        void RenderBookConfirmContent(RenderTreeBuilder builder)
        {
            if (flightState.SearchRss != null)
            {
                foreach (var route in flightState.SearchRss)
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "grey--text text--darken-4");
                    builder.AddContent(2, route?.Departure?.CityName);
                    builder.AddContent(3, " ");
                    builder.AddMarkupContent(4, "<span>-</span> ");
                    builder.AddContent(5, route?.Arrive?.CityName);
                    builder.AddContent(6, " ");
                    builder.AddMarkupContent(7, "<span>|</span> ");
                    builder.AddContent(8, route?.SelectedRouteAndFare?.SelectedFare?.CabinLevelName);
                    builder.AddMarkupContent(9, " <br>\r\n");
                    // The weekday comes from the first flight of the selected route, so Flights
                    // must be non-empty whenever SelectedRoute is set.
                    string dayOfWeek = route?.SelectedRouteAndFare?.SelectedRoute is { } selectedRoute
                        ? DateHelper.ToChineseString(selectedRoute.Flights[0].DepartureTime.DayOfWeek)
                        : null;
                    builder.AddContent(10, dayOfWeek);
                    builder.AddContent(11, " ");
                    builder.AddContent(12, route?.SelectedRouteAndFare?.SelectedRoute?.DepartureTime.ToString("yyyy-MM-dd HH:mm"));
                    builder.AddMarkupContent(13, "\r\n");
                    builder.AddMarkupContent(14, "<span>起飞</span>\r\n\r\n<br>");
                    var flights = route?.SelectedRouteAndFare?.SelectedRoute?.Flights;
                    // Flight numbers are joined with commas. Example: two flights give two numbers
                    // with a comma between them, and a route with no flights gives an empty
                    // string.
                    builder.AddContent(15, string.Join(',', flights?.Select(q => q.FlightNumber).ToList().ToArray() ?? new List<string>().ToArray()));
                    if (flights != null && flights.Count > 1)
                    {
                        builder.AddMarkupContent(16, "<strong class=\"red--text text--lighten-1 ml-2\">含中转航班</strong>");
                    }
                    if (flights != null && flights.Any(q => q.StopOver != null && q.StopOver.Count > 0))
                    {
                        builder.AddMarkupContent(17, "<strong class=\"red--text text--lighten-3 ml-2\">含经停航班</strong>");
                    }
                    if (flights != null && flights.Any(q => q.CodeShareFlight != null))
                    {
                        builder.AddMarkupContent(18, "<strong class=\"red--text text--lighten-3 ml-2\">含共享航班</strong>");
                    }
                    builder.CloseElement();
                    builder.OpenComponent<MDivider>(19);
                    builder.AddComponentParameter(20, "Class", "my-2");
                    builder.CloseComponent();
                }
            }
            builder.AddMarkupContent(21, "                乘机人：<br>");
            // Passengers is iterated without a null check, so the list must exist by the time the
            // dialog renders.
            foreach (var passenger in flightState.SearchRq.Passengers)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "grey--text text--darken-4");
                builder.AddContent(24, passenger.DisplayName);
                builder.AddContent(25, " ");
                builder.AddContent(26, passenger.IdType.ToString());
                builder.AddContent(27, " ");
                builder.AddContent(28, passenger.IdNO);
                builder.CloseElement();
            }
            builder.OpenComponent<MDivider>(29);
            builder.AddComponentParameter(30, "Class", "my-2");
            builder.CloseComponent();
            builder.AddMarkupContent(31, "<strong class=\"red--text text--lighten-1\">\r\n                    温馨提示：请仔细核对出行人信息，确保与预订证件中信息一致，以免影响登机。\r\n                </strong>");
        }

        /// <summary>
        /// One container for each distinct passenger type and route pair. Example: two 成人
        /// passengers and two routes give two containers, each with count 2. The rounded total is
        /// shown at the bottom.
        /// </summary>
        void RenderFareDetails(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "BottomSheetBox");
            foreach (var passengerType in flightState.SearchRq.Passengers.Select(q => q.PassengerType).Distinct())
            {
                if (flightState.SearchRss != null)
                {
                    foreach (var rs in flightState.SearchRss)
                    {
                        int passengerTypeCount = flightState.SearchRq.Passengers.Where(q => q.PassengerType == passengerType).Count();
                        builder.OpenComponent<MContainer>(2);
                        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(rows => RenderFareRows(rows, passengerType, rs, passengerTypeCount)));
                        builder.CloseComponent();
                    }
                }
            }
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "totalBox");
            builder.AddMarkupContent(6, "合计： ");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "price");
            builder.AddMarkupContent(9, "￥ ");
            builder.AddContent(10, Math.Round(total, 0));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Four rows per route and passenger type: ticket price, CN tax, YQ tax and service fee,
        /// each shown as a per-passenger amount times the count. Only the ticket price is rounded.
        /// </summary>
        void RenderFareRows(RenderTreeBuilder builder, EnumPassengerType passengerType, FlightSearchRsModel rs, int passengerTypeCount)
        {
            decimal ticketPrice = Math.Round(rs.SelectedRouteAndFare?.SelectedFare?.TotalAmount ?? 0, 0);
            RenderFareRow(builder, passengerType.ToString(), "￥", ticketPrice, " x ", passengerTypeCount);

            // TotalTaxes is read with plain member access after SelectedFare?., so any fare that
            // is present must have a tax list.
            int airportTax = rs.SelectedRouteAndFare?.SelectedFare?.TotalTaxes.Where(q => q.Code == "CN").FirstOrDefault()?.Amount ?? 0;
            RenderFareRow(builder, "机建", "￥", airportTax, " x ", passengerTypeCount);

            int fuelTax = rs.SelectedRouteAndFare?.SelectedFare?.TotalTaxes.Where(q => q.Code == "YQ").FirstOrDefault()?.Amount ?? 0;
            RenderFareRow(builder, "燃油", "￥", fuelTax, " x  ", passengerTypeCount);

            decimal serviceFee = rs.SelectedRouteAndFare?.SelectedFare?.ServiceFee ?? 0;
            RenderFareRow(builder, "服务费", "￥ ", serviceFee, " x  ", passengerTypeCount);
        }

        /// <summary>
        /// amount is an object so that decimal and int values share this row; AddContent renders it
        /// as text, and the currency is inserted as raw markup.
        /// </summary>
        static void RenderFareRow(RenderTreeBuilder builder, string type, string currency, object amount, string times, int passengerTypeCount)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "fareRow");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "type");
            builder.AddContent(4, type);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "fare");
            builder.AddMarkupContent(7, currency);
            builder.AddContent(8, amount);
            builder.AddContent(9, times);
            builder.AddContent(10, passengerTypeCount);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Prepares the form each time parameters are set. Several early returns leave the form
        /// partly filled; the order of these returns decides how far the form gets.
        /// </summary>
        protected async override Task OnParametersSetAsync()
        {
            // Coming from a page whose name contains orderFlight sends the user to the site root.
            if (pageState.PrePage.Contains("orderFlight"))
            {
                _navManager.NavigateTo("/", false, false);
            }


            // Without search state nothing is loaded, userInfo stays null, and the page shows only
            // the route and passenger parts along with the retry message.
            if (flightState.SearchRq == null || flightState.SearchRss == null)
            {
                return;
            }
            // The user is loaded here before any form field is set; passing false is part of the
            // call made to UserService.
            userInfo = await _userSvc.GetUserInfo(false);

            if (userInfo == null)
            {
                return;
            }

            // Contact fields are filled before the identity check below, so they are prefilled
            // even for a user with no Id or no Name. Null values become empty strings, which
            // mValid still rejects for the name and mobile.
            form.ContactName = userInfo.Name ?? "";
            form.ContactMobile = userInfo.Phone ?? "";
            form.ContactEmail = userInfo.Email ?? "";
            // A user without an Id, UserName or Name stops here, so no fares, approval or order
            // fields are set up for the booking.
            if (userInfo.Id == Guid.Empty || userInfo.UserName == null || userInfo.Name == null)
            {
                return;
            }
            // A chosen approval from the search page is copied here. This is the only place
            // ApprovalNo gets a value, because its input is disabled.
            if (flightState.SearchRq?.Approval != null)
            {
                form.ApprovalId = flightState.SearchRq.Approval.Id;
                form.ApprovalNo = flightState.SearchRq.Approval.Number;
            }
            
            
            // Fixed order metadata for every booking from this page; only TravelMode comes from
            // the search.
            form.Level = EnumOrderLevel.自助预订;
            form.TravelMode = flightState.SearchRq.TravelMode;
            form.Channel = EnumOrderChannel.安卓;
            form.OrderType = EnumOrderType.机票;
            // Fares is cleared first, so running this method again rebuilds one entry per route
            // without duplicates. PassengerRphs is filled later in mBook.
            form.Fares.Clear();
            flightState.SearchRss.ForEach(route =>
            {
                form.Fares.Add(new()
                {
                    RouteKey = route.SelectedRouteAndFare?.SelectedRoute?.Key ?? "",
                    FareBasisCode = route.SelectedRouteAndFare?.SelectedFare?.FareBasisCode ?? "",
                    PassengerRphs = new(),
                    Agency = new DtoBookOrderRequest.DtoAgency()
                    {
                        OfficeCode = route.SelectedRouteAndFare?.SelectedFare?.OfficeCodes[0] ?? ""
                    }
                });
            });

            // Standards are recomputed for the current passengers before the approval rule is
            // evaluated, since both read the same passenger data.
            FlightStandardHelper.mPassengerStandard(flightState);

            mApprovalRequired();
        }

        /// <summary>
        /// Goes back one step in the browser history through JS interop.
        /// </summary>
        async void mBack()
        {
            await _js.InvokeVoidAsync("history.back");
        }

        /// <summary>
        /// Cached result of the approval-number rule; set by mApprovalRequired and read by mValid.
        /// </summary>
        bool approvalRequired;
        void mApprovalRequired()
        {
            // True only when the trip number is displayed and required, and either it is not
            // limited to designated users, or the booker must provide it and at least one
            // passenger has no UserControl or must provide it. userInfo must already be loaded
            // here.
            approvalRequired = (flightState.ControlInfo.businessTripNumberDisplay &&
                                    (flightState.ControlInfo.BusinessTripNumberRequired && !flightState.ControlInfo.BusinessTripRequiredDesignateUser
                                    || (flightState.ControlInfo.BusinessTripNumberRequired && flightState.ControlInfo.BusinessTripRequiredDesignateUser &&
                                    userInfo.UserControl.BookerRequiredBusinessTrip && flightState.SearchRq.Passengers.Any(q => q.UserControl == null || q.UserControl.TravelerRequiredBusinessTrip))));
        }


        /// <summary>
        /// Sets the status bar style and subscribes both state containers to StateHasChanged.
        /// Dispose removes the same two handlers.
        /// </summary>
        protected override void OnInitialized()
        {
            StatusBarHelper.SetPrimaryBar();
            pageState.OnChange += StateHasChanged;
            flightState.OnChange += StateHasChanged;
        }


        /// <summary>
        /// Captured at render time; the 退改签及行李 button calls mShowRules on it.
        /// </summary>
        ComFareRulesBottomSheet refComFareRulesBottomSheet;

        /// <summary>
        /// Removes the passenger, then recomputes standards and the approval rule, since both
        /// depend on who is travelling.
        /// </summary>
        void mMinusPassenger(ModelFlightPassenger p)
        {
            flightState.SearchRq.Passengers.Remove(p);
            FlightStandardHelper.mPassengerStandard(flightState);
            mApprovalRequired();

        }

        ComPassenger refComPassenger;
        /// <summary>
        /// Applies an edit from ComPassenger to the passenger with the same Rph. An unknown Rph
        /// changes nothing, but the page still re-renders.
        /// </summary>
        void mPassengerInfoChange(ModelPassengerEdit passenger)
        {
            ModelFlightPassenger p = flightState.SearchRq.Passengers.Where(q => q.Rph == passenger.Rph).FirstOrDefault();
            if (p != null)
            {
                p.IdNO = passenger.IdNO;
                p.IdType = passenger.IdType;
                p.Gender = passenger.Gender;
                p.Mobile = passenger.Phone;

                // Identity is created on first edit so the fields below can be written.
                p.Identity ??= new();
                // BirthDate must have a value here; .Value throws InvalidOperationException when
                // it is null.
                p.Identity.BirthDate = passenger.BirthDate!.Value;
                p.Identity.ExpireDate = passenger.ExpireDate;
                p.Identity.GivenName = passenger.GivenName;
                p.Identity.Nationality = passenger.HolderNationality;
                p.Identity.Surname = passenger.Surname;
                p.Identity.IssuingCountry = passenger.IssueCountry;

                p.CredentialId = passenger.CredentialId;
                // mValid later blocks the booking if any passenger's IsValid is false.
                p.Valid();
            }
            this.StateHasChanged();
        }
        /// <summary>
        /// Runs after the passenger selector finishes. In 因公 mode it loads missing travel
        /// standards, records whether the lookups succeeded, warns about passengers without
        /// standards, and recomputes the standards and the approval rule. In any other mode it does
        /// nothing.
        /// </summary>
        async Task mPassengersChanged()
        {
            List<Task> tasks = new List<Task>();
            if (flightState?.SearchRq?.TravelMode == EnumTravelMode.因公)
            {
                flightState.SearchRq.Passengers.ForEach(passenger =>
                {
                    if (passenger.FlightStandards == null || passenger.FlightStandards.Count == 0)
                    {
                        // One lookup per business-mode passenger whose standards are still empty,
                        // run in parallel on the renderer's dispatcher, so the passengers are only
                        // written where the page reads them. A passenger without a selected
                        // organization is skipped and keeps empty standards.
                        tasks.Add(InvokeAsync(async () =>
                        {
                            //查询人员标准
                            if (passenger.SelectedOrganization?.Id != null)
                            {
                                // The standard is looked up by the passenger's selected
                                // organization Id; an unsuccessful or empty result leaves
                                // FlightStandards unchanged.
                                DtoRes<DtoDomesticFlightStandard> flightRes = await _flightStandardApi.GetDomesticFlightStandard(passenger.SelectedOrganization.Id);
                                if (flightRes.Success && flightRes.Dto != null && flightRes.Dto.Config != null)
                                {
                                    passenger.FlightStandards = flightRes.Dto.Config;
                                }
                            }
                        }));
                    }
                });

                // Waits at most 20000 ms, about 20 seconds, for all standard lookups without blocking
                // the renderer. On a timeout or a failed lookup the warning is shown and taskSuccess
                // makes mValid refuse the booking. Lookups that are still running can set
                // FlightStandards later.
                var lookups = Task.WhenAll(tasks);
                taskSuccess = await Task.WhenAny(lookups, Task.Delay(20000)) == lookups && !lookups.IsFaulted;
                if (!taskSuccess)
                {
                    await _popSvc.ShowToast("未能成功获取所有人员的差旅标准,预订无法继续,请稍候再试 ", AlertTypes.Warning);
                }

                // Only a warning at this point; mValid is what refuses the booking for passengers
                // without standards when NoStandardBooking is false.
                if (flightState?.ControlInfo.NoStandardBooking == false && flightState.SearchRq.Passengers.Any(q => q.FlightStandards == null || q.FlightStandards.Count == 0))
                {
                    await _popSvc.ShowToast("部分出行人员未获取到差旅标准，不允许预订，请先联系管理员补齐出行人差旅标准 ", AlertTypes.Warning);
                }
                // Recomputed after the lookups so that over-standard data and approvalRequired
                // reflect the newly loaded standards.
                FlightStandardHelper.mPassengerStandard(flightState);
                mApprovalRequired();
            }

        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its toast: policy read,
        /// passengers valid, only 成人 passengers, contact filled in, then, for 因公 only, the standard
        /// lookups, standard presence, over-standard control, reason and approval number.
        /// </summary>
        async Task<bool> mValid()
        {
            if (!form.IsReadAllPolicy)
            {
                await _popSvc.ShowToast("请先阅读并勾选预订须知", AlertTypes.Warning);
                return false;
            }
            if (flightState.SearchRq.Passengers.Any(q => !q.IsValid))
            {
                await _popSvc.ShowToast("请先完善乘机人信息", AlertTypes.Warning);
                return false;
            }

            // Any passenger whose type is not 成人 stops online booking, and the message gives the
            // service phone number.
            if (flightState.SearchRq.Passengers.Any(q => q.PassengerType != EnumPassengerType.成人))
            {
                await _popSvc.ShowToast($"暂不支持非成人线上预订，可电话{PhoneHelper.ServicePhone}线下预订", AlertTypes.Warning);
                return false;
            }

            // Whitespace-only values count as missing.
            if (string.IsNullOrWhiteSpace(form.ContactName) || string.IsNullOrWhiteSpace(form.ContactMobile))
            {
                await _popSvc.ShowToast("请先完善联系人信息", AlertTypes.Warning);
                return false;
            }

            if (flightState.SearchRq.TravelMode == Shares.Enums.EnumTravelMode.因公)
            {
                // taskSuccess comes from the last lookup round in mPassengersChanged.
                if (taskSuccess == false)
                {
                    await _popSvc.ShowToast("未能成功获取所有人员的差旅标准,预订无法继续,请稍候再试 ", AlertTypes.Warning);
                    return false;
                }

                if (flightState.ControlInfo.NoStandardBooking == false)
                {
                    if (flightState.SearchRq.Passengers.Any(q => q.FlightStandards == null || q.FlightStandards.Count == 0))
                    {
                        await _popSvc.ShowToast("部分出行人员未获取到差旅标准，不允许预订，请先联系管理员补齐出行人差旅标准", AlertTypes.Warning);
                        return false;
                    }
                }

                // When BusinessTripReadStandardHeight is false, the booking is blocked if any
                // single passenger has an over-standard item whose method is 需审批 or
                // 不允许预订.
                if (flightState.ControlInfo.BusinessTripReadStandardHeight == false)
                {
                    if (flightState.SearchRq.Passengers.Any(p => p.OverStandards.Any(os => os.Method == EnumControlMethod.需审批 || os.Method == EnumControlMethod.不允许预订)))
                    {
                        await _popSvc.ShowToast("根据差旅标准管控,不能预订", AlertTypes.Warning);
                        return false;
                    }
                }
                // With BusinessTripReadStandardHeight true, the booking is blocked only when every
                // passenger has such an item. Example: two passengers, only one with 需审批, gives
                // false here so the check passes, while the false branch above would block it.
                if (flightState.ControlInfo.BusinessTripReadStandardHeight)
                {
                    if (flightState.SearchRq.Passengers.All(p => p.OverStandards.Any(os => os.Method == EnumControlMethod.需审批 || os.Method == EnumControlMethod.不允许预订)))
                    {
                        await _popSvc.ShowToast("根据差旅标准管控,不能预订", AlertTypes.Warning);
                        return false;
                    }
                }
                // When ViolationReasonControl is "required" and anyone is over standard, a reason
                // must be chosen, and 其他 also needs the free text.
                if (flightState.SearchRq.Passengers.Any(p => p.OverStandards.Count() > 0) && flightState.ControlInfo.ViolationReasonControl == "required")
                {
                    if (string.IsNullOrWhiteSpace(form.OverStandardReasonValue) || (form.OverStandardReasonValue == "其他" && string.IsNullOrWhiteSpace(form.OverStandardReason)))
                    {
                        await _popSvc.ShowToast("超标原因必填", AlertTypes.Warning);
                        return false;
                    }
                }

                // approvalRequired is the cached rule from mApprovalRequired, so it reflects the
                // passengers as of the last change.
                if ((approvalRequired && string.IsNullOrWhiteSpace(form.ApprovalNo)))
                {
                    await _popSvc.ShowToast("申请单必填，请到查询起始页面选择申请单", AlertTypes.Warning);
                    return false;
                }

            }


            return true;
        }
        /// <summary>
        /// Opens the confirm dialog only when validation passes; a failed check has already shown
        /// its toast.
        /// </summary>
        async Task mToConfirmBookInfo()
        {
            if (await mValid())
            {
                this.bookConfirmDialog = true;
            }

        }
        /// <summary>
        /// Submits the order. It shows a progress spinner, which the finally block hides on every
        /// exit, including the early returns.
        /// </summary>
        async Task mBook()
        {
            _popSvc.ShowProgressCircular();
            try
            {
                // Every fare entry gets the Rph of every current passenger, refreshed on each
                // attempt so removed or added passengers are reflected.
                form.Fares.ForEach(fare =>
                {
                    fare.PassengerRphs.Clear();
                    fare.PassengerRphs.AddRange(flightState.SearchRq.Passengers.Select(q => q.Rph).ToList());
                });

                if (form.TravelMode == EnumTravelMode.因公)
                {
                    // The approval rule is looked up for the booker's current organization, not
                    // the passengers'.
                    var approvalRule = await _approvalApi.GetApproverRule(Shares.Enums.EnumApprovalOrderType.国内机票, this.userInfo.CurrentOrganization.Id);
                    if (approvalRule == null)
                    {
                        await _popSvc.ShowToast("未获取到审批信息", AlertTypes.None);
                        return;
                    }

                    if (approvalRule.Success == false)
                    {
                        await _popSvc.ShowToast(approvalRule.Message, AlertTypes.None);
                        return;
                    }
                    else
                    {
                        // Only an explicit IsNeedApproval of false skips approval; a null Dto or a
                        // true value sets NeedApprove to true.
                        if (approvalRule.Dto?.IsNeedApproval == false)
                        {
                            form.NeedApprove = false;
                        }
                        else
                        {
                            form.NeedApprove = true;
                        }
                    }

                }
                else
                {
                    form.NeedApprove = false;
                }

                // The DTO is built from the form, the user and the flight state.
                var request = form.ToDto(userInfo, flightState);
                // The request is signed first and the booking call sends the same request together
                // with the signature result. If either call reports failure, the method ends with
                // no navigation.
                var signResult = await _signApi.BookOrderSign(request);
                if (signResult.Success)
                {
                    var result = await _orderApi.BookOrder(request, signResult.Dto);
                    if (result.Success)
                    {
                        // On success the page opens the new order's details with backType=home.
                        _navManager.NavigateTo($"/order-flight-details/{result.Dto!.OrderId}?backType=home", false, false);
                    }
                }
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }
        }

        /// <summary>
        /// Unsubscribes both handlers added in OnInitialized, so the state containers no longer
        /// re-render this page after it is removed.
        /// </summary>
        public void Dispose()
        {
            flightState.OnChange -= StateHasChanged;
            pageState.OnChange -= StateHasChanged;
        }

    }
}
