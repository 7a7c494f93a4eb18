/*
 * Builds a flight search page as a hand-written Blazor render tree. On submit it turns the search
 * request into one or two search legs, then opens the results page. Search data is kept in the
 * injected FlightStateContainer (SearchRq, SearchRss, ControlInfo) rather than in fields.
 * OnInitializedAsync loads the signed-in user and the organization's domestic flight control
 * config, and fills in default cities, dates and passenger. Form callbacks write straight into
 * SearchRq. HandleOnValidSubmit runs mValid and fetches travel standards per passenger for 因公
 * trips before it navigates. OnInitialized subscribes to both containers' OnChange events so their
 * changes re-render the page, and Dispose removes those subscriptions.
 */
using BlazorComponent;
using ClientApi.Order;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Components.Shared.Com;
using SyveNo.Components.Shared.SList;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Masa.Blazor.Popup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Shares.Dtos.Client;
using Shares.Enums;
using Microsoft.AspNetCore.Components.Web;
using Commom;
using ClientApi.Config;

namespace SyveNo.Components.Pages.Flight
{
    /// <summary>
    /// Only signed-in users can open this page.
    /// </summary>
    [Authorize]
    [Route("/flight-search")]
    public class FlightSearch : ComponentBase, IDisposable
    {
        [Inject] private ApprovalApi _approvalApi { get; set; }
        [Inject] private NavigationManager _navManager { get; set; }
        [Inject] private IJSRuntime _js { get; set; }
        [Inject] private FlightStandardApi _flightStandardApi { get; set; }
        [Inject] private FlightControlApi _flightControlApi { get; set; }
        [Inject] private UserService _userSvc { get; set; }
        [Inject] private DestinationService _desSvc { get; set; }
        [Inject] private IPopupService _popSvc { get; set; }
        /// <summary>
        /// Page-level state container; OnInitialized and Dispose subscribe and unsubscribe
        /// StateHasChanged on its OnChange event.
        /// </summary>
        [Inject] private PageStateContainer pageState { get; set; }

        /// <summary>
        /// Holds SearchRq, SearchRss, ExchangeRq and ControlInfo for this page. Every form field
        /// and handler here reads and writes through it rather than through local fields.
        /// </summary>
        [Inject] private FlightStateContainer flightState { get; set; }

        [Inject] private ILogger<FlightSearch> Logger { get; set; }

        /// <summary>
        /// _date is the working value and _prevDate the last confirmed one. The Menu and Modal OK
        /// handlers copy _date into _prevDate, and the Cancel handlers copy it back. Both start at
        /// today's local date.
        /// </summary>
        private DateOnly _prevDate = DateOnly.FromDateTime(DateTime.Now);
        private DateOnly _date = DateOnly.FromDateTime(DateTime.Now);

        /// <summary>
        /// These texts are both the tab labels and the TripType values. BuildForm,
        /// mTripTypeChanged, mValid and HandleOnValidSubmit compare against the same literals, so
        /// renaming one means changing every comparison.
        /// </summary>
        List<string> tripTypes = new() { "单程", "往返" };

        [Parameter] public StringNumber index { get; set; } = 0;

        /// <summary>
        /// Set to true when initialization cannot load the user, the user's current organization or
        /// the control config, or when it throws. It feeds the submit button's Disabled attribute,
        /// and nothing in this component sets it back to false.
        /// </summary>
        private bool btnSearchDisabled = false;

        /// <summary>
        /// Blazor's diff matches frames by these sequence numbers, so each one must stay fixed to
        /// its position in code and be unique within its builder. Give new elements new numbers
        /// instead of renumbering old ones. The tree is an MMain holding a fixed back button and a
        /// card with the form, followed by a footer whose bottom navigation links to the flight
        /// order list.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MMain>(0);
            builder.AddAttribute(1, "Class", "flight-search-banner main-flight-search");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<MContainer>(3);
                mainBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(containerBuilder =>
                {
                    containerBuilder.OpenComponent<MButton>(5);
                    // Fixed to the top-left corner of the viewport, so it stays visible while the
                    // form scrolls. Its Href goes back to the site root.
                    containerBuilder.AddAttribute(6, "Style", "opacity:0.5; background:#333; position:fixed; left:5px; top:5px;");
                    containerBuilder.AddAttribute(7, "Fab", true);
                    containerBuilder.AddAttribute(8, "Small", true);
                    containerBuilder.AddAttribute(9, "Dark", true);
                    containerBuilder.AddAttribute(10, "Href", "/");
                    containerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(backBuilder =>
                    {
                        backBuilder.OpenComponent<MIcon>(12);
                        backBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(14, "mdi-chevron-left")));
                        backBuilder.CloseComponent();
                    }));
                    containerBuilder.CloseComponent();

                    containerBuilder.OpenComponent<MCard>(16);
                    containerBuilder.AddAttribute(17, "Style", "margin-top:130px; border-radius:30px!important;");
                    containerBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.OpenComponent<MForm>(19);
                        // The form model is the shared SearchRq object itself, so validation and
                        // field edits act on the same instance that the submit handler reads.
                        cardBuilder.AddAttribute(20, "Model", flightState.SearchRq);
                        cardBuilder.AddAttribute(21, "EnableValidation", true);
                        // HandleOnValidSubmit runs only after MForm's own validation passes, and
                        // it then applies its own rules in mValid. Invalid submits go to an empty
                        // handler.
                        cardBuilder.AddAttribute(22, "OnValidSubmit", EventCallback.Factory.Create(this, HandleOnValidSubmit));
                        cardBuilder.AddAttribute(23, "OnInvalidSubmit", EventCallback.Factory.Create(this, HandleOnInvalidSubmit));
                        // The FormContext is not used; BuildForm reads every field value straight
                        // from flightState.
                        cardBuilder.AddAttribute(24, "ChildContent", (RenderFragment<FormContext>)(context => formBuilder => BuildForm(formBuilder)));
                        cardBuilder.CloseComponent();
                    }));
                    containerBuilder.CloseComponent();
                }));
                mainBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MFooter>(181);
            builder.AddAttribute(182, "app", true);
            builder.AddAttribute(183, "ChildContent", (RenderFragment)(footerBuilder =>
            {
                footerBuilder.OpenComponent<MBottomNavigation>(184);
                footerBuilder.AddAttribute(185, "Color", "#003a8f");
                footerBuilder.AddAttribute(186, "Grow", true);
                footerBuilder.AddAttribute(187, "App", true);
                footerBuilder.AddAttribute(188, "ChildContent", (RenderFragment)(navBuilder =>
                {
                    navBuilder.OpenComponent<MButton>(189);
                    navBuilder.AddAttribute(190, "Href", "/order-flight/index");
                    navBuilder.AddAttribute(191, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddMarkupContent(192, "<span>机票订单</span>\r\n      ");
                        buttonBuilder.OpenComponent<MIcon>(193);
                        buttonBuilder.AddAttribute(194, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddContent(195, "mdi-order-bool-ascending")));
                        buttonBuilder.CloseComponent();
                    }));
                    navBuilder.CloseComponent();
                }));
                footerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws, in order: the trip-type tabs, the travel mode toggle, the approval selector (only
        /// in some cases), passengers, departure/swap/arrival, either the one-way or the round-trip
        /// date picker, and the submit button. Conditional rows come and go on re-render as
        /// SearchRq changes, and their fixed sequence numbers let the diff insert or remove them
        /// cleanly.
        /// </summary>
        private void BuildForm(RenderTreeBuilder formBuilder)
        {
            formBuilder.OpenComponent<MTabs>(25);
            formBuilder.AddAttribute(26, "Value", flightState.SearchRq.TripType);
            // Tab changes go through mTripTypeChanged rather than a plain assignment, so the
            // return date can be corrected when switching to 往返.
            formBuilder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, e => mTripTypeChanged(e)));
            formBuilder.AddAttribute(28, "BackgroundColor", "transparent");
            formBuilder.AddAttribute(29, "Color", "basil");
            formBuilder.AddAttribute(30, "Centered", true);
            formBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                // Every tab reuses sequence numbers 32 to 35. Without @key the tabs are matched by
                // position, which works because the list of trip types is fixed.
                foreach (var tripType in tripTypes)
                {
                    tabsBuilder.OpenComponent<MTab>(32);
                    // The tab value is the label text itself, so TripType ends up holding exactly
                    // "单程" or "往返".
                    tabsBuilder.AddAttribute(33, "Value", (StringNumber)tripType);
                    tabsBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(tabBuilder => tabBuilder.AddContent(35, tripType)));
                    tabsBuilder.CloseComponent();
                }
            }));
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<SListItem>(37);
            formBuilder.AddAttribute(38, "HasLabel", false);
            formBuilder.AddAttribute(39, "IconTemplate", (RenderFragment)(iconBuilder =>
            {
                // The icon depends on TravelMode: 因公 shows the bag icon and any other mode shows
                // the surfing icon. The suffix toggle below follows the same test.
                if (flightState.SearchRq.TravelMode == EnumTravelMode.因公)
                {
                    iconBuilder.OpenComponent<MIcon>(40);
                    iconBuilder.AddAttribute(41, "Class", "mr-5");
                    iconBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(b => b.AddContent(43, "mdi-bag-checked")));
                    iconBuilder.CloseComponent();
                    return;
                }
                iconBuilder.OpenComponent<MIcon>(44);
                iconBuilder.AddAttribute(45, "Class", "mr-5");
                iconBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(b => b.AddContent(47, "mdi-surfing")));
                iconBuilder.CloseComponent();
            }));
            formBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(49, "span");
                contentBuilder.AddAttribute(50, "class", "do");
                contentBuilder.AddAttribute(51, "style", "color:#333;");
                // Writes the enum value itself as text, so the label shows the member name 因公 or
                // 因私.
                contentBuilder.AddContent(52, flightState.SearchRq.TravelMode);
                contentBuilder.CloseElement();
            }));
            formBuilder.AddAttribute(53, "SuffixTemplate", (RenderFragment)(suffixBuilder =>
            {
                if (flightState.SearchRq.TravelMode == EnumTravelMode.因公)
                {
                    suffixBuilder.OpenComponent<MIcon>(54);
                    suffixBuilder.AddAttribute(55, "Color", "#003a8f");
                    // Both toggle variants call mSwitchBusinessType. Only the 因公 variant gets the
                    // brand color, and the other shows the outline "off" icon.
                    suffixBuilder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mSwitchBusinessType));
                    suffixBuilder.AddAttribute(57, "XLarge", true);
                    suffixBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(b => b.AddContent(59, "mdi-toggle-switch")));
                    suffixBuilder.CloseComponent();
                    return;
                }
                suffixBuilder.OpenComponent<MIcon>(60);
                suffixBuilder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mSwitchBusinessType));
                suffixBuilder.AddAttribute(62, "XLarge", true);
                suffixBuilder.AddAttribute(63, "ChildContent", (RenderFragment)(b => b.AddContent(64, "mdi-toggle-switch-off-outline")));
                suffixBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();

            // The approval row appears only for 因公 trips when the control config's
            // businessTripNumberDisplay flag is set. ControlInfo is filled in OnInitializedAsync.
            if (flightState.SearchRq.TravelMode == EnumTravelMode.因公 && flightState.ControlInfo.businessTripNumberDisplay)
            {
                formBuilder.OpenComponent<SListItem>(65);
                formBuilder.AddAttribute(66, "HasLabel", false);
                formBuilder.AddAttribute(67, "IconTemplate", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<MIcon>(68);
                    iconBuilder.AddAttribute(69, "Class", "mr-5");
                    iconBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(b => b.AddContent(71, "mdi-file-document-outline")));
                    iconBuilder.CloseComponent();
                }));
                formBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    // An approval is required when BusinessTripNumberRequired is set without
                    // BusinessTripRequiredDesignateUser. With both flags set, the booker must need
                    // a business trip (or the user is not loaded), and at least one passenger must
                    // have no UserControl or have TravelerRequiredBusinessTrip. Example: both
                    // flags true, booker flag true, passengers A (traveler flag false) and B
                    // (UserControl null); B satisfies Any, so the result is true. mValid repeats
                    // this rule to block submit, so keep the two in step.
                    bool approvalRequired = (flightState.ControlInfo.BusinessTripNumberRequired && !flightState.ControlInfo.BusinessTripRequiredDesignateUser)
                        || (flightState.ControlInfo.BusinessTripNumberRequired && flightState.ControlInfo.BusinessTripRequiredDesignateUser
                        && (userInfo == null || userInfo.UserControl.BookerRequiredBusinessTrip)
                        && flightState.SearchRq.Passengers.Any(q => q.UserControl == null || q.UserControl.TravelerRequiredBusinessTrip));

                    contentBuilder.OpenComponent<ComApprovalSelector>(73);
                    // OnApprovalSelectDone rebuilds passengers, cities and the allowed date window
                    // from SearchRq.Approval, which ValueChanged below writes. Clearing goes to
                    // mClearApproval, which resets those fields.
                    contentBuilder.AddAttribute(74, "onSelectDone", EventCallback.Factory.Create(this, OnApprovalSelectDone));
                    contentBuilder.AddAttribute(75, "onClear", EventCallback.Factory.Create(this, mClearApproval));
                    contentBuilder.AddAttribute(76, "required", approvalRequired);
                    contentBuilder.AddAttribute(77, "Value", flightState.SearchRq.Approval);
                    contentBuilder.AddAttribute(78, "ValueChanged", EventCallback.Factory.Create<DtoApproval>(this, value => flightState.SearchRq.Approval = value));
                    contentBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }

            formBuilder.OpenComponent<SListItem>(79);
            formBuilder.AddAttribute(80, "HasLabel", false);
            formBuilder.AddAttribute(81, "IconTemplate", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<MIcon>(82);
                iconBuilder.AddAttribute(83, "Class", "mr-5");
                iconBuilder.AddAttribute(84, "ChildContent", (RenderFragment)(b => b.AddContent(85, "mdi-account-multiple-outline")));
                iconBuilder.CloseComponent();
            }));
            formBuilder.AddAttribute(86, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<ComUsersSelector>(87);
                contentBuilder.AddAttribute(88, "travelMode", flightState.SearchRq.TravelMode);
                contentBuilder.AddAttribute(89, "value", flightState.SearchRq.Passengers);
                // The selector hands back a whole list, and it replaces Passengers rather than
                // being merged into it.
                contentBuilder.AddAttribute(90, "valueChanged", EventCallback.Factory.Create<List<ModelFlightPassenger>>(this, value => flightState.SearchRq.Passengers = value));
                contentBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<SListItem>(92);
            formBuilder.AddAttribute(93, "HasLabel", false);
            formBuilder.AddAttribute(94, "IconTemplate", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<MIcon>(95);
                iconBuilder.AddAttribute(96, "Class", "mr-5");
                iconBuilder.AddAttribute(97, "ChildContent", (RenderFragment)(b => b.AddContent(98, "mdi-map-marker-radius-outline")));
                iconBuilder.CloseComponent();
            }));
            formBuilder.AddAttribute(99, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MRow>(100);
                contentBuilder.AddAttribute(101, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<MCol>(102);
                    // The three columns are 5, 2 and 5 wide, which fills the 12-column grid row:
                    // departure, swap button, arrival.
                    rowBuilder.AddAttribute(103, "Cols", (StringNumber)5);
                    rowBuilder.AddAttribute(104, "ChildContent", (RenderFragment)(colBuilder =>
                    {
                        colBuilder.OpenElement(105, "div");
                        colBuilder.AddAttribute(106, "class", "do");
                        colBuilder.OpenComponent<ComDestination>(107);
                        colBuilder.AddAttribute(108, "Label", "出发城市");
                        colBuilder.AddAttribute(109, "Value", flightState.SearchRq.Departure);
                        colBuilder.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<ModelSelectedRegion>(this, value => flightState.SearchRq.Departure = value));
                        colBuilder.CloseComponent();
                        colBuilder.CloseElement();
                    }));
                    rowBuilder.CloseComponent();

                    rowBuilder.OpenComponent<MCol>(112);
                    rowBuilder.AddAttribute(113, "Cols", (StringNumber)2);
                    rowBuilder.AddAttribute(114, "Style", "text-align:center; display:flex; align-items:center;");
                    rowBuilder.AddAttribute(115, "ChildContent", (RenderFragment)(colBuilder =>
                    {
                        colBuilder.OpenComponent<MButton>(116);
                        colBuilder.AddAttribute(117, "Icon", true);
                        colBuilder.AddAttribute(118, "XSmall", true);
                        colBuilder.AddAttribute(119, "Color", "#ccc");
                        // Calls mExchangeRegion, which swaps Departure and Arrival in place.
                        colBuilder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mExchangeRegion));
                        colBuilder.AddAttribute(121, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.OpenComponent<MIcon>(122);
                            buttonBuilder.AddAttribute(123, "ChildContent", (RenderFragment)(b => b.AddContent(124, "mdi-swap-horizontal")));
                            buttonBuilder.CloseComponent();
                        }));
                        colBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();

                    rowBuilder.OpenComponent<MCol>(126);
                    rowBuilder.AddAttribute(127, "Cols", (StringNumber)5);
                    rowBuilder.AddAttribute(128, "ChildContent", (RenderFragment)(colBuilder =>
                    {
                        colBuilder.OpenElement(129, "div");
                        colBuilder.AddAttribute(130, "class", "do");
                        colBuilder.OpenComponent<ComDestination>(131);
                        colBuilder.AddAttribute(132, "Label", "到达城市");
                        colBuilder.AddAttribute(133, "Align", "right");
                        colBuilder.AddAttribute(134, "Value", flightState.SearchRq.Arrival);
                        colBuilder.AddAttribute(135, "ValueChanged", EventCallback.Factory.Create<ModelSelectedRegion>(this, value => flightState.SearchRq.Arrival = value));
                        colBuilder.CloseComponent();
                        colBuilder.CloseElement();
                    }));
                    rowBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();

            // Only one date row renders at a time, chosen by TripType. A TripType other than the
            // two known texts shows no date row at all.
            if (flightState.SearchRq.TripType == "单程")
            {
                formBuilder.OpenComponent<SListItem>(136);
                formBuilder.AddAttribute(137, "HasLabel", false);
                formBuilder.AddAttribute(138, "IconTemplate", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<MIcon>(139);
                    iconBuilder.AddAttribute(140, "Class", "mr-5");
                    iconBuilder.AddAttribute(141, "ChildContent", (RenderFragment)(b => b.AddContent(142, "mdi-calendar-range")));
                    iconBuilder.CloseComponent();
                }));
                formBuilder.AddAttribute(143, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(144, "div");
                    contentBuilder.AddAttribute(145, "class", "do");
                    contentBuilder.OpenComponent<ComDatePicker>(146);
                    contentBuilder.AddAttribute(147, "Label", "去程日期");
                    // The Min and Max bounds come from SearchRq.minDate and maxDate.
                    // mSwitchBusinessType, mClearApproval and OnApprovalSelectDone set these to
                    // today through six months or a year, or to a window derived from the
                    // approval.
                    contentBuilder.AddAttribute(148, "Min", flightState.SearchRq.minDate);
                    contentBuilder.AddAttribute(149, "Max", flightState.SearchRq.maxDate);
                    contentBuilder.AddAttribute(150, "Value", flightState.SearchRq.DepartureDate);
                    contentBuilder.AddAttribute(151, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => flightState.SearchRq.DepartureDate = value));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }));
                formBuilder.CloseComponent();
            }

            if (flightState.SearchRq.TripType == "往返")
            {
                formBuilder.OpenComponent<SListItem>(152);
                formBuilder.AddAttribute(153, "HasLabel", false);
                formBuilder.AddAttribute(154, "IconTemplate", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<MIcon>(155);
                    iconBuilder.AddAttribute(156, "Class", "mr-5");
                    iconBuilder.AddAttribute(157, "ChildContent", (RenderFragment)(b => b.AddContent(158, "mdi-calendar-range")));
                    iconBuilder.CloseComponent();
                }));
                formBuilder.AddAttribute(159, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<ComRoundTripDatePicker>(160);
                    contentBuilder.AddAttribute(161, "Align", "right");
                    contentBuilder.AddAttribute(162, "DepartureDate", flightState.SearchRq.DepartureDate);
                    contentBuilder.AddAttribute(163, "ArrivalDate", flightState.SearchRq.ArrivalDate);
                    contentBuilder.AddAttribute(164, "Min", flightState.SearchRq.minDate);
                    contentBuilder.AddAttribute(165, "Max", flightState.SearchRq.maxDate);
                    // The round-trip picker reports the chosen dates as a list, and DatesChanged
                    // maps one or two entries onto DepartureDate and ArrivalDate.
                    contentBuilder.AddAttribute(166, "ValueChanged", EventCallback.Factory.Create<List<DateOnly>>(this, dates => DatesChanged(dates)));
                    contentBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }

            formBuilder.OpenComponent<MContainer>(167);
            formBuilder.AddAttribute(168, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                containerBuilder.OpenComponent<MButton>(169);
                containerBuilder.AddAttribute(170, "Block", true);
                containerBuilder.AddAttribute(171, "Rounded", true);
                containerBuilder.AddAttribute(172, "Large", true);
                containerBuilder.AddAttribute(173, "Color", "primary");
                containerBuilder.AddAttribute(174, "Dark", true);
                // As a submit button it triggers MForm validation and then OnValidSubmit. It stays
                // disabled once initialization has failed.
                containerBuilder.AddAttribute(175, "Type", "submit");
                containerBuilder.AddAttribute(176, "Class", "mb-2");
                containerBuilder.AddAttribute(177, "Disabled", btnSearchDisabled);
                containerBuilder.AddAttribute(178, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(179, "查询")));
                containerBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }

        /// <summary>
        /// Throws away the date being edited by restoring the last confirmed value. MenuOK is its
        /// counterpart.
        /// </summary>
        public void MenuCancel()
        {
            _date = _prevDate;
        }

        /// <summary>
        /// Makes the edited date the new fallback for a later MenuCancel.
        /// </summary>
        public void MenuOK()
        {
            _prevDate = _date;
        }

        /// <summary>
        /// Same restore as MenuCancel, for the modal picker.
        /// </summary>
        public void ModalCancel()
        {
            _date = _prevDate;
        }

        /// <summary>
        /// Same commit as MenuOK, for the modal picker.
        /// </summary>
        public void ModalOK()
        {
            _prevDate = _date;
        }

        /// <summary>
        /// Stores the new trip type. When switching to 往返 with a return date earlier than the
        /// departure, it picks a new return date. Example: departure on the 10th and return on the
        /// 8th. With no approval end date, or an end date after the 10th, the return becomes the
        /// 11th. With an end date on or before the 10th, the return becomes the 10th, staying
        /// inside the approval. If either date is null the comparison is false and nothing changes.
        /// </summary>
        private void mTripTypeChanged(StringNumber value)
        {
            flightState.SearchRq.TripType = value;

            if (value == "往返")
            {
                if (flightState.SearchRq.ArrivalDate < flightState.SearchRq.DepartureDate)
                {
                    if (flightState.SearchRq.Approval?.EndTime is null)
                    {
                        flightState.SearchRq.ArrivalDate = flightState.SearchRq.DepartureDate?.AddDays(1);
                    }
                    else if (flightState.SearchRq.Approval.EndTime > flightState.SearchRq.DepartureDate)
                    {
                        flightState.SearchRq.ArrivalDate = flightState.SearchRq.DepartureDate?.AddDays(1);
                    }
                    else
                    {
                        flightState.SearchRq.ArrivalDate = flightState.SearchRq.DepartureDate;
                    }
                }
            }
        }

        /// <summary>
        /// Loaded once in OnInitializedAsync. It stays null if that lookup returns nothing;
        /// mAddSelf, the approval rule in BuildForm and the submit path all read it.
        /// </summary>
        private ModelUserInfo userInfo = null;

        /// <summary>
        /// Resets the per-visit state, then loads the user, the user's organization and the flight
        /// control config, stopping early with a warning toast on the first thing that is missing.
        /// It then fills defaults for any empty search fields. The progress spinner is hidden in
        /// finally, so every early return and every exception also hides it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            StatusBarHelper.SetTransBar();
            _popSvc.ShowProgressCircular();

            // Requests a render before the first await so the spinner and page shell show while
            // the API calls run.
            this.StateHasChanged();
            try
            {
                // Clears exchange data and earlier search results on every visit, so legs from a
                // previous search do not carry into this one.
                flightState.ExchangeRq = new ModelExchangeOrRefundReq();
                flightState.SearchRss = new List<FlightSearchRsModel>();
                userInfo = await _userSvc.GetUserInfo(false);
                // Without user info nothing else can be loaded. The search is disabled and
                // SearchRq is left as it was, which may still be null.
                if (userInfo == null)
                {
                    btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到员工信息", AlertTypes.Warning);
                    return;
                }
                // An existing request is kept, so coming back to this page keeps the earlier
                // criteria. A new one is created only when the container has none.
                if(flightState.SearchRq == null)
                {
                    flightState.SearchRq = new FlightSearchRqModel();
                }
                flightState.SearchRss = new List<FlightSearchRsModel>();

                if (userInfo.CurrentOrganization == null)
                {
                    btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到员工当前组织信息，请联系管理员 ", AlertTypes.Warning);
                    return;
                }
                // The control config is looked up by the organization's settlement entity. A
                // failed call or a missing Config disables search, because the approval rules in
                // rendering and in mValid read ControlInfo.
                var resConfigControl = await _flightControlApi.GetDomesticFlightControl(userInfo.CurrentOrganization.SettlementEntityId);
                if (!resConfigControl.Success || resConfigControl.Dto?.Config is null)
                {
                    btnSearchDisabled = true;
                    await _popSvc.ShowToast("未获取到【国内机票差旅管控】配置，请联系管理员 ", AlertTypes.Warning);
                    return;
                }
                flightState.ControlInfo = resConfigControl.Dto.Config;


                // The approver rule result only produces a warning toast on failure. It does not
                // disable search, and it is not stored.
                var res = await _approvalApi.GetApproverRule(EnumApprovalOrderType.国内机票, userInfo.CurrentOrganization.Id);
                if (!res.Success)
                {
                    await _popSvc.ShowToast(res.Message, AlertTypes.Warning);
                }


                // Defaults are applied only when no approval is attached. With an approval, the
                // cities and dates it produced are left as they are.
                if (flightState.SearchRq.Approval == null)
                {
                    if (flightState.SearchRq.Departure == null)
                    {
                        flightState.SearchRq.Departure = new ModelSelectedRegion()
                        {
                            CityCode = "SHA",
                            CityName = "上海",
                        };
                    }
                    if (flightState.SearchRq.Arrival == null)
                    {
                        flightState.SearchRq.Arrival = new ModelSelectedRegion()
                        {
                            CityCode = "PEK",
                            CityName = "北京",
                        };
                    }
                    if (flightState.SearchRq.DepartureDate == null)
                    {
                        // Based on local time. If today is day D, departure defaults to D+1 and
                        // the line below sets the return to D+2, so a switch to 往返 already has a
                        // valid pair.
                        flightState.SearchRq.DepartureDate = DateOnly.FromDateTime(DateTime.Now.AddDays(1));
                    }

                    if (flightState.SearchRq.ArrivalDate == null)
                    {
                        flightState.SearchRq.ArrivalDate = DateOnly.FromDateTime(DateTime.Now.AddDays(2));
                    }

                    if (flightState.SearchRq.Passengers == null)
                    {
                        flightState.SearchRq.Passengers = new List<ModelFlightPassenger>();
                    }

                    // An empty passenger list gets the signed-in user as its only entry. This runs
                    // after both null checks above, which mAddSelf needs.
                    if (flightState.SearchRq.Passengers.Count() == 0)
                    {
                        mAddSelf();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception during setup disables the search button and shows the raw
                // exception message.
                btnSearchDisabled = true;
                await _popSvc.ShowToast(ex.Message, AlertTypes.Warning);
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }

        }

        /// <summary>
        /// Appends the current user as a passenger with Rph 1, copying contact fields and the
        /// user's current organization into SelectedOrganization. The simple fields tolerate a null
        /// userInfo, but the organization block reads userInfo.CurrentOrganization directly, so
        /// userInfo and CurrentOrganization must both be loaded. Callers first empty the list or
        /// check that it is empty, so the user is its only entry.
        /// </summary>
        private void mAddSelf()
        {
            flightState.SearchRq.Passengers.Add(new ModelFlightPassenger()
            {
                Rph = 1,
                UserId = userInfo?.Id,
                Mobile = userInfo?.Phone ?? "",
                EmployeeName = userInfo?.Name ?? "",
                Username = userInfo?.UserName ?? "",
                UserControl = userInfo?.UserControl,
                SelectedOrganization = new DtoOrderUser.Organization()
                {
                    CompanyCode = userInfo.CurrentOrganization.CompanyCode,
                    CompanyId = userInfo.CurrentOrganization.CompanyId,
                    CompanyName = userInfo.CurrentOrganization.CompanyName,
                    DepartmentCode = userInfo.CurrentOrganization.DepartmentCode,
                    DepartmentName = userInfo.CurrentOrganization.DepartmentName,
                    DepartmentId = userInfo.CurrentOrganization.DepartmentId,
                    CostCenterCode = userInfo.CurrentOrganization.CostCenterCode,
                    CostCenterId = userInfo.CurrentOrganization.CostCenterId,
                    CostCenterName = userInfo.CurrentOrganization.CostCenterName,
                    IsMain = userInfo.CurrentOrganization.IsMain,
                    Id = userInfo.CurrentOrganization.Id,
                    SettlementEntityCode = userInfo.CurrentOrganization.SettlementEntityCode,
                    SettlementEntityId = userInfo.CurrentOrganization.SettlementEntityId,
                    SettlementEntityName = userInfo.CurrentOrganization.SettlementEntityName
                }
            });
        }


        /// <summary>
        /// Toggles TravelMode. Switching to 因私 drops the approval and resets the date window to
        /// today through six months ahead. Switching to 因公 keeps the current window. Either way the
        /// passenger list ends up holding only the current user, because passengers chosen for one
        /// mode are not carried into the other.
        /// </summary>
        private void mSwitchBusinessType()
        {
            if (flightState.SearchRq?.TravelMode == EnumTravelMode.因公)
            {
                flightState.SearchRq.TravelMode = EnumTravelMode.因私;
                flightState.SearchRq.Approval = null;
                flightState.SearchRq.minDate = DateOnly.FromDateTime(DateTime.Now);
                flightState.SearchRq.maxDate = DateOnly.FromDateTime(DateTime.Now.AddMonths(6));
            }
            else
            {
                flightState.SearchRq.TravelMode = EnumTravelMode.因公;
                flightState.SearchRq.Passengers.Clear();
            }

            flightState.SearchRq.Passengers.Clear();
            mAddSelf();
        }

        /// <summary>
        /// Swaps the two cities as they are, nulls included, and does nothing when there is no
        /// request yet.
        /// </summary>
        private void mExchangeRegion()
        {
            if (flightState.SearchRq != null)
            {
                var departure = flightState.SearchRq.Departure;
                flightState.SearchRq.Departure = flightState.SearchRq.Arrival;
                flightState.SearchRq.Arrival = departure;
            }
        }

        /// <summary>
        /// Runs mValid, builds the search legs in SearchRss, loads travel standards for 因公
        /// passengers, blocks the search if standards are still missing, then navigates to the
        /// results. Every failure shows a toast and leaves the user on this page. Any exception
        /// shows a generic message, and the spinner is hidden in finally.
        /// </summary>
        private async void HandleOnValidSubmit()
        {
            _popSvc.ShowProgressCircular();
            try
            {
                if (await this.mValid())
                {
                    // Leg 0 runs from departure to arrival on DepartureDate. For 往返, leg 1 runs
                    // the reverse way on ArrivalDate. The .Value reads are covered by mValid,
                    // which rejects a null DepartureDate and, for round trips, a null ArrivalDate.
                    flightState.SearchRss = new List<FlightSearchRsModel>();
                    flightState.SearchRss.Add(new FlightSearchRsModel());
                    flightState.SearchRss[0].Departure = flightState.SearchRq?.Departure;
                    flightState.SearchRss[0].Arrive = flightState.SearchRq?.Arrival;
                    flightState.SearchRss[0].DepartureDate = flightState.SearchRq.DepartureDate.Value;
                    flightState.SearchRss[0].Index = 0;

                    if (flightState.SearchRq?.TripType == "往返")
                    {
                        flightState.SearchRss.Add(new FlightSearchRsModel());
                        flightState.SearchRss[1].Departure = flightState.SearchRq?.Arrival;
                        flightState.SearchRss[1].Arrive = flightState.SearchRq?.Departure;
                        flightState.SearchRss[1].DepartureDate = flightState.SearchRq.ArrivalDate.Value;
                        flightState.SearchRss[1].Index = 1;
                    }

                    var tasks = new List<System.Threading.Tasks.Task>();

                    // Standards are fetched only for 因公 trips. For other modes the task list stays
                    // empty, and the wait below finishes at once.
                    if (flightState?.SearchRq?.TravelMode == EnumTravelMode.因公)
                    {
                        flightState.SearchRq.Passengers.ForEach((ModelFlightPassenger passenger) =>
                                               {
                                                   tasks.Add(Task.Run(async () =>
                                                   {
                                                       // Passengers who are not outside users get the
                                                       // standard of their own SelectedOrganization, and
                                                       // get none when it has no Id. Outside users get the
                                                       // standard of the booker's current organization. A
                                                       // failed or empty response leaves FlightStandards
                                                       // unchanged. Each task writes only to its own
                                                       // passenger.
                                                       if (!passenger.IsOutUser)
                                                       {
                                                           if (passenger.SelectedOrganization?.Id is not null)
                                                           {
                                                               var resStandard = await _flightStandardApi.GetDomesticFlightStandard(passenger.SelectedOrganization.Id);
                                                               if (resStandard.Success && resStandard.Dto is not null && resStandard.Dto.Config is not null)
                                                               {
                                                                   passenger.FlightStandards = resStandard.Dto.Config;
                                                               }
                                                           }
                                                           return;
                                                       }

                                                       var resBookerStandard = await _flightStandardApi.GetDomesticFlightStandard(userInfo.CurrentOrganization.Id);
                                                       if (resBookerStandard.Success && resBookerStandard.Dto is not null && resBookerStandard.Dto.Config is not null)
                                                       {
                                                           passenger.FlightStandards = resBookerStandard.Dto.Config;
                                                       }
                                                   }));
                                               });
                    }

                    // This waits up to 20 seconds for all standards without blocking the renderer, then
                    // aborts the search. If any lookup throws, awaiting it rethrows the error and the
                    // catch below shows the generic message.
                    var lookups = Task.WhenAll(tasks);
                    if (await Task.WhenAny(lookups, Task.Delay(20000)) != lookups)
                    {
                        await _popSvc.ShowToast("未能成功获取所有人员的差旅标准，查询被终止，请稍候再试 ", AlertTypes.Warning);
                        return;
                    }
                    await lookups;

                    // When the config does not allow booking without a standard, any 因公 passenger
                    // whose FlightStandards is null or empty blocks the search. Example: two
                    // passengers, and the second got a list with Count 0; only the second name
                    // appears in the toast, and the names are joined with "、".
                    if (flightState?.SearchRq?.TravelMode == EnumTravelMode.因公 && flightState?.ControlInfo.NoStandardBooking == false && flightState.SearchRq.Passengers.Any(q => q.FlightStandards == null || q.FlightStandards.Count == 0))
                    {
                        var names = flightState.SearchRq.Passengers.Where(q => q.FlightStandards == null || q.FlightStandards.Count == 0).Select(q => q.DisplayName).ToList();
                        await _popSvc.ShowToast($"{string.Join("、", names)}未获取到差旅标准，不允许预订，请先联系管理员补齐出行人差旅标准 ", AlertTypes.Warning);
                        return;

                    }

                    // A new GUID for each search gives each results visit a distinct route. The
                    // trailing 0 matches the Index given to the first leg.
                    _navManager.NavigateTo($"/flight-list/{Guid.NewGuid()}/0");
                }
            }
            catch
            {
                await _popSvc.ShowToast("发生了未知的错误，请稍候再试或联系管理员处理。 ", AlertTypes.Warning);
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its toast and returns false.
        /// The order is: approval (using the same rule as approvalRequired, and only when the
        /// approval row is displayed), both cities present and different, departure date, at least
        /// one 因公 passenger, and for 往返 a return date that is not earlier than departure. A
        /// same-day return passes: departure and return both on the 5th is accepted.
        /// </summary>
        private async Task<bool> mValid()
        {
            if (flightState.SearchRq.TravelMode == EnumTravelMode.因公 && flightState.ControlInfo.businessTripNumberDisplay 
                && ((flightState.ControlInfo.BusinessTripNumberRequired && !flightState.ControlInfo.BusinessTripRequiredDesignateUser) 
                || (flightState.ControlInfo.BusinessTripNumberRequired && flightState.ControlInfo.BusinessTripRequiredDesignateUser 
                && userInfo.UserControl.BookerRequiredBusinessTrip 
                && flightState.SearchRq.Passengers.Any(q => q.UserControl == null || q.UserControl.TravelerRequiredBusinessTrip)))
                && flightState.SearchRq.Approval is null)
            {
                await _popSvc.ShowToast("出差申请单必填", AlertTypes.Warning);
                return false;

            }

            if (string.IsNullOrWhiteSpace(flightState.SearchRq.Departure?.CityCode))
            {
                await _popSvc.ShowToast("出发城市必选", AlertTypes.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(flightState.SearchRq.Arrival?.CityCode))
            {
                await _popSvc.ShowToast("到达城市必选", AlertTypes.Warning);
                return false;
            }

            // Cities are compared by CityCode only, so two entries with the same code but
            // different names count as the same city.
            if (flightState.SearchRq?.Departure.CityCode == flightState.SearchRq?.Arrival?.CityCode)
            {
                await _popSvc.ShowToast("出发和到达城市不能相同", AlertTypes.Warning);
                return false;
            }

            if (flightState.SearchRq?.DepartureDate == null)
            {
                await _popSvc.ShowToast("出发时间必选", AlertTypes.Warning);
                return false;
            }
            else if (flightState.SearchRq?.TravelMode == EnumTravelMode.因公 && flightState.SearchRq.Passengers.Count() == 0)
            {
                await _popSvc.ShowToast("因公出行人必选", AlertTypes.Warning);
                return false;
            }

            if (flightState.SearchRq?.TripType == "往返")
            {
                if (flightState.SearchRq.ArrivalDate == null)
                {
                    await _popSvc.ShowToast("往返行程返程时间必选", AlertTypes.Warning);
                    return false;
                }
                else if (flightState.SearchRq.ArrivalDate < flightState.SearchRq.DepartureDate)
                {
                    await _popSvc.ShowToast("回程日期必须大于去程日期", AlertTypes.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Detaches the approval and resets the passengers to the current user only. The date
        /// window goes back to today through six months ahead. Cities and chosen dates are left as
        /// they were.
        /// </summary>
        private void mClearApproval()
        {
            flightState.SearchRq.Approval = null;
            flightState.SearchRq.Passengers.Clear();
            mAddSelf();
            flightState.SearchRq.minDate = DateOnly.FromDateTime(DateTime.Now);
            flightState.SearchRq.maxDate = DateOnly.FromDateTime(DateTime.Now.AddMonths(6));
        }


        /// <summary>
        /// Rebuilds the request from the chosen approval in four steps: passengers from its user
        /// list, cities from its city list, the allowed date window from the control config, and
        /// default travel dates from its start and end times. The spinner is shown at the start and
        /// hidden at the end.
        /// </summary>
        private async Task OnApprovalSelectDone()
        {
            _popSvc.ShowProgressCircular();

            int rph = 1;
            // Only users with an organization id become passengers, and Rph counts from 1 in list
            // order. Example: users A (org 7), B (no org) and C (org 9) give A with Rph 1 and C
            // with Rph 2. When there is no approval the expression yields null, and the check
            // below replaces it with an empty list.
            flightState.SearchRq.Passengers = flightState.SearchRq.Approval?.UserList.Where(q => q.UserOrganizationId.HasValue).Select(q => new ModelFlightPassenger()
            {
                Rph = rph++,
                UserId = q.UserId,
                Username = q.UserName ?? "",
                EmployeeName = q.Name ?? "",
                SelectedOrganization = q.UserOrganizationId is not null ? new DtoOrderUser.Organization()
                {
                    Id = q.UserOrganizationId.Value,
                    CompanyId = q.CompanyId,
                    CompanyCode = q.CompanyCode,
                    CompanyName = q.CompanyName,
                    CostCenterId = q.CostCenterId,
                    CostCenterCode = q.CostCenterCode,
                    CostCenterName = q.CostCenterName,
                    DepartmentId = q.DepartmentId,
                    DepartmentCode = q.DepartmentCode,
                    DepartmentName = q.DepartmentName,
                    SettlementEntityId = q.SettlementEntityId,
                    SettlementEntityCode = q.SettlementEntityCode,
                    SettlementEntityName = q.SettlementEntityName,
                } : null
            }).ToList();

            if (flightState.SearchRq.Passengers == null)
            {
                flightState.SearchRq.Passengers = new List<ModelFlightPassenger>();
            }


            // Approval cities are matched to the city list by CityId. The first 出发地 entry sets
            // Departure, taking its code and name from the city list. When that entry has no
            // match, Departure is set to null, so mValid will ask for a city. With no 出发地 entry,
            // Departure is left unchanged.
            var desResponse = await _desSvc.GetCities();
            var departure = flightState.SearchRq.Approval?.CityList?.Where(q => q.Type == "出发地")?.FirstOrDefault();
            if (departure != null)
            {
                var dbDeparture = desResponse.Where(q => q.CityId == departure.CityId).FirstOrDefault();
                if (dbDeparture != null)
                {
                    flightState.SearchRq.Departure = new ModelSelectedRegion()
                    {
                        CityCode = dbDeparture.Code ?? "",
                        CityName = dbDeparture.Name
                    };
                }
                else
                {
                    flightState.SearchRq.Departure = null;
                }
            }

            // Same lookup for the first 目的地 entry. Here the code comes from the city list but the
            // name is taken from the approval's own entry.
            var arrival = flightState.SearchRq.Approval?.CityList?.Where(q => q.Type == "目的地")?.FirstOrDefault();
            if (arrival != null)
            {
                var dbArrive = desResponse.Where(q => q.CityId == arrival.CityId).FirstOrDefault();
                if (dbArrive != null)
                {
                    flightState.SearchRq.Arrival = new ModelSelectedRegion()
                    {
                        CityCode = dbArrive.Code ?? "",
                        CityName = arrival.CityName
                    };
                }
                else
                {
                    flightState.SearchRq.Arrival = null;
                }
            }

            // With trip-date control on, min is the later of today and StartTime minus
            // FirstFewDay, and max is EndTime plus NextFewDay. Example: today the 1st, StartTime
            // the 10th, FirstFewDay 3, EndTime the 15th, NextFewDay 2 gives min the 7th and max
            // the 17th. If today were the 9th, min would be the 9th. A missing StartTime gives min
            // today, and a missing EndTime gives max one year ahead.
            if (flightState.ControlInfo.BusinessTripControlTripDate)
            {
                flightState.SearchRq.minDate = flightState.SearchRq.Approval?.StartTime is null || DateOnly.FromDateTime(DateTime.Now) > flightState.SearchRq.Approval.StartTime.Value.AddDays(-1 * flightState.ControlInfo.BusinessTripControlTripDateFirstFewDay) ? DateOnly.FromDateTime(DateTime.Now) : flightState.SearchRq.Approval.StartTime.Value.AddDays(-1 * flightState.ControlInfo.BusinessTripControlTripDateFirstFewDay);
                flightState.SearchRq.maxDate = flightState.SearchRq.Approval?.EndTime is null ? DateOnly.FromDateTime(DateTime.Now).AddYears(1) : flightState.SearchRq.Approval.EndTime.Value.AddDays(flightState.ControlInfo.BusinessTripControlTripDateNextFewDay);
            }
            else
            {
                // Without trip-date control the window is simply today through one year ahead.
                flightState.SearchRq.minDate = DateOnly.FromDateTime(DateTime.Now);
                flightState.SearchRq.maxDate = DateOnly.FromDateTime(DateTime.Now.AddYears(1));
            }

            // An approval that starts today or later uses its own start and end as the departure
            // and return dates. The round trip through a yyyy-MM-dd string keeps the same calendar
            // date.
            if (flightState.SearchRq.Approval is not null && flightState.SearchRq.Approval.StartTime is not null && flightState.SearchRq.Approval.EndTime is not null
                && DateOnly.FromDateTime(DateTime.Now) <= flightState.SearchRq.Approval.StartTime)
            {
                flightState.SearchRq.DepartureDate = DateOnly.Parse(flightState.SearchRq.Approval.StartTime.Value.ToString("yyyy-MM-dd"));
                flightState.SearchRq.ArrivalDate = DateOnly.Parse(flightState.SearchRq.Approval.EndTime.Value.ToString("yyyy-MM-dd"));
            }
            else if (flightState.SearchRq.Approval is not null && DateOnly.FromDateTime(DateTime.Now) >= flightState.SearchRq.Approval.StartTime && DateOnly.FromDateTime(DateTime.Now) <= flightState.SearchRq.Approval.EndTime)
            {
                if ((DateOnly.FromDateTime(DateTime.Now).AddDays(1)) <= flightState.SearchRq.Approval.EndTime)
                {
                    flightState.SearchRq.DepartureDate = DateOnly.FromDateTime(DateTime.Now.AddDays(1));
                }
                else
                {
                    flightState.SearchRq.DepartureDate = DateOnly.FromDateTime(DateTime.Now);
                }
                flightState.SearchRq.ArrivalDate = flightState.SearchRq.Approval.EndTime;
            }
            else
            {
                await _popSvc.ShowToast("申请单日期范围已过当前日期", AlertTypes.Warning);
                flightState.SearchRq.DepartureDate = null;
                flightState.SearchRq.ArrivalDate = null;
            }
            _popSvc.HideProgressCircular();
        }

        /// <summary>
        /// Nothing extra happens on an invalid submit.
        /// </summary>
        private void HandleOnInvalidSubmit()
        {
        }

        /// <summary>
        /// Two dates become departure and return in list order. A single date makes it a same-day
        /// round trip. An empty list, or one with more than two dates, leaves both unchanged.
        /// </summary>
        private void DatesChanged(List<DateOnly> dates)
        {
            if (dates.Count == 2)
            {
                flightState.SearchRq.DepartureDate = dates[0];
                flightState.SearchRq.ArrivalDate = dates[1];
            }
            else if (dates.Count == 1)
            {
                flightState.SearchRq.DepartureDate = dates[0];
                flightState.SearchRq.ArrivalDate = dates[0];
            }
        }

        /// <summary>
        /// Subscribes the same StateHasChanged method group that Dispose removes. Delegates compare
        /// by target and method, so the -= there matches this +=, and the containers stop calling
        /// back into a disposed component.
        /// </summary>
        protected override void OnInitialized()
        {
            flightState.OnChange += StateHasChanged;
            pageState.OnChange += StateHasChanged;
        }

        public void Dispose()
        {
            flightState.OnChange -= StateHasChanged;
            pageState.OnChange -= StateHasChanged;
        }
    }
}
