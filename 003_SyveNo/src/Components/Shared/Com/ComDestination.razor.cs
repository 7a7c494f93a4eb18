/*
 * Renders a tappable field showing the chosen city or airport name and, when tapped, opens either
 * a fullscreen search dialog or a bottom sheet of the approval's cities. mOpen picks the layer:
 * when the flight state holds an approval and trip-place control is on, it loads that approval's
 * cities and airports into the shared result list and shows the bottom sheet; otherwise it opens
 * the dialog. With an empty keyword the dialog shows hot cities and a letter index built from the
 * cities loaded in OnInitializedAsync; with a keyword it shows what mQuery fetched. Picking a city
 * or airport builds a new ModelSelectedRegion, raises ValueChanged and closes both layers. A
 * location-changing handler registered after the first render closes an open layer and may cancel
 * the navigation.
 */
using Commom;
using MiroNex.Basic;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Shares.Dtos.DM;
using Shares.Enums;
using BlazorComponent;
using System.Linq.Expressions;

namespace SyveNo.Components.Shared.Com
{
    //usage <ComDestination label="出发城市" @bind-Value="RQ.DepartureCity" Align="right"  /> //<ComDestination label="到达城市" @bind-Value="RQ.ArrivalCity" />
    [Authorize]
    public class ComDestination : ComponentBase, IDisposable
    {
        /// <summary>
        /// Used by both the city index and the query results, so either list scrolls inside its own
        /// box, sized as the viewport height minus a fixed 115px.
        /// </summary>
        private const string ListBoxStyle = "height:calc(100vh - 115px); overflow-y:auto;overflow-x:hidden;";

        [Inject] IPopupService _popSvc { get; set; } = null!;

        [Inject]
        FlightStateContainer flightState { get; set; } = null!;

        /// <summary>
        /// When the container supplies a non-empty list, OnInitializedAsync keeps it; when it is
        /// null or empty, the list is replaced by the result of DestinationService.GetCities.
        /// </summary>
        [Inject]
        List<DtoDestinationCity>? cities { get; set; }

        [Inject]
        IJSRuntime JS { get; set; } = null!;

        [Inject]
        NavigationManager _navManager { get; set; } = null!;

        [Inject]
        RegionApi _regionApi { get; set; } = null!;

        [Inject]
        DestinationService _destinationSvc { get; set; } = null!;

        [Parameter]
        public string Align { get; set; } = "left";

        [Parameter]
        public string Label { get; set; } = "";
        
        /// <summary>
        /// Defaults to a new instance rather than null, so the grey "必填" branch in BuildRenderTree
        /// only shows when the parent binds null.
        /// </summary>
        [Parameter]
        public ModelSelectedRegion Value { get; set; } = new ModelSelectedRegion();
        
        /// <summary>
        /// Anything other than 城市和机场 renders only the toolbar in the dialog, with no
        /// search or index.
        /// </summary>
        public EnumCitySelectType SelectType { get; set; } = EnumCitySelectType.城市和机场;

        /// <summary>
        /// Bound to the search field. An empty string switches the dialog back to the index view,
        /// and mQuery compares this against the keyword it sent to drop stale answers.
        /// </summary>
        string query = "";
        /// <summary>
        /// Filled by both mQuery and mOpen, and read by both the dialog results and the bottom
        /// sheet, so whichever request succeeded last decides what either view lists.
        /// </summary>
        List<DtoDestinationCity> queryedCitiesAndAirports = new List<DtoDestinationCity>();

        /// <summary>
        /// Set while OnInitializedAsync loads cities and while any mQuery request runs;
        /// RenderQueryResult shows a spinner instead of results while it is true.
        /// </summary>
        bool queryLoading = false;

        /// <summary>
        /// mOpen sets exactly one of dialog and bottomSheet to true; the pick handlers and
        /// OnLocationChanging reset both to false.
        /// </summary>
        bool dialog; //大卡片弹层
        bool bottomSheet; //小卡片弹层
        /// <summary>
        /// Filled by the reference capture when the search field renders; mBlurQuery passes its
        /// InputElement to the JS blur call.
        /// </summary>
        MTextField<string>? refQuery;

        /// <summary>
        /// Each helper numbers its own frames from 0 and is called inside OpenRegion, which gives
        /// it a separate sequence space, so numbers only need to be unique within one helper.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only the exact string "right" adds a style; any other value, including the "left"
            // default, leaves the text with its inherited alignment.
            var alignStyle = Align == "right" ? "text-align:right" : "";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "do py-2");
            builder.AddAttribute(2, "style", Value != null ? "color:#333" : "color:#999");
            // The whole field is the tap target; mOpen decides whether the dialog or the bottom
            // sheet opens.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, mOpen));
            if (Value != null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "style", "color:#999;font-size:12px; line-height:14px;height:14px; margin-bottom:2px;" + alignStyle);
                builder.AddContent(6, Label);
                builder.CloseElement();
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "style", "color:#333;font-size:16px; line-height:18px;height:18px;white-space:nowrap;overflow:hidden;text-overflow:ellipsis;" + alignStyle);
                builder.AddContent(9, Value.Name);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "style", "color:#999;font-size:12px; line-height:14px;height:14px; margin-bottom:2px;" + alignStyle);
                builder.AddContent(12, Label);
                // Shown after the label only when no value is bound.
                builder.AddContent(13, " 必填");
                builder.CloseElement();
            }
            builder.CloseElement();

            // The dialog is always part of the render tree; its visibility follows the dialog
            // field, and ValueChanged writes back any change MDialog reports so the field and the
            // dialog stay in step.
            builder.OpenComponent<MDialog>(14);
            builder.AddAttribute(15, "Fullscreen", true);
            builder.AddAttribute(16, "Scrollable", true);
            builder.AddAttribute(17, "Eager", true);
            builder.AddAttribute(18, "Transition", "dialog-bottom-transition");
            builder.AddAttribute(19, "Value", dialog);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => dialog = value));
            builder.AddAttribute(21, "ChildContent", (RenderFragment)RenderDialogCard);
            builder.CloseComponent();

            // Same two-way pattern as the dialog, driven by bottomSheet.
            builder.OpenComponent<MBottomSheet>(22);
            builder.AddAttribute(23, "Value", bottomSheet);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => bottomSheet = value));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderBottomSheet);
            builder.CloseComponent();
        }

        private void RenderDialogCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
            {
                // OpenRegion lets RenderDialogToolbar start its numbering at 0 without clashing
                // with the sequence numbers used in this card fragment.
                card.OpenRegion(2);
                RenderDialogToolbar(card);
                card.CloseRegion();
                // Any other SelectType leaves the card with only the toolbar.
                if (SelectType == EnumCitySelectType.城市和机场)
                {
                    card.OpenElement(3, "div");
                    card.OpenRegion(4);
                    RenderQueryForm(card);
                    card.CloseRegion();
                    // Only a truly empty query shows the index. A whitespace-only query shows the
                    // result view, but mQuery sends no request for it, so the previous results
                    // stay on screen.
                    if (string.IsNullOrEmpty(query))
                    {
                        card.OpenRegion(5);
                        RenderCityIndex(card);
                        card.CloseRegion();
                    }
                    else
                    {
                        card.OpenRegion(6);
                        RenderQueryResult(card);
                        card.CloseRegion();
                    }
                    card.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        private void RenderDialogToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MToolbar>(0);
            builder.AddAttribute(1, "Dark", true);
            builder.AddAttribute(2, "Color", "#003a8f");
            builder.AddAttribute(3, "Dense", true);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenRegion(5);
                // Visible close button on the left of the title.
                RenderCloseButton(toolbar, null);
                toolbar.CloseRegion();
                toolbar.OpenComponent<MSpacer>(6);
                toolbar.CloseComponent();
                toolbar.OpenComponent<MToolbarTitle>(7);
                toolbar.AddAttribute(8, "ChildContent", (RenderFragment)(title => title.AddContent(9, "城市和机场选择")));
                toolbar.CloseComponent();
                toolbar.OpenComponent<MSpacer>(10);
                toolbar.CloseComponent();
                toolbar.OpenRegion(11);
                // A hidden copy of the close button on the right; visibility:hidden keeps its
                // width, so the title stays centred between the two spacers.
                RenderCloseButton(toolbar, "visibility:hidden");
                toolbar.CloseRegion();
            }));
            builder.CloseComponent();
        }

        private void RenderCloseButton(RenderTreeBuilder builder, string? style)
        {
            builder.OpenComponent<MButton>(0);
            builder.AddAttribute(1, "Icon", true);
            if (style != null)
            {
                builder.AddAttribute(2, "Style", style);
            }
            builder.AddAttribute(3, "Dark", true);
            // Closes only the dialog; the bottom sheet has no button of this kind.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => dialog = false));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MIcon>(6);
                button.AddAttribute(7, "ChildContent", (RenderFragment)(icon => icon.AddContent(8, "mdi-close")));
                button.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderQueryForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MContainer>(0);
            builder.AddAttribute(1, "Class", "mb-0");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MForm>(3);
                // Submit, the magnifier icon and Enter all run mBlurQuery, so one Enter can start
                // more than one overlapping query; mQuery's counter and keyword check cope with
                // the overlap.
                container.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create(this, mBlurQuery));
                container.AddAttribute(5, "ChildContent", (RenderFragment<FormContext>)(context => form =>
                {
                    form.OpenComponent<MTextField<string>>(6);
                    form.AddAttribute(7, "Label", "关键字");
                    form.AddAttribute(8, "Placeholder", "支持城市名称、机场名称、拼音、简写模糊检索");
                    form.AddAttribute(9, "Dense", true);
                    form.AddAttribute(10, "Outlined", true);
                    form.AddAttribute(11, "HideDetails", (StringBoolean)true);
                    form.AddAttribute(12, "AppendIcon", "mdi-magnify");
                    form.AddAttribute(13, "OnAppendClick", EventCallback.Factory.Create<MouseEventArgs>(this, mBlurQuery));
                    form.AddAttribute(14, "OnEnter", EventCallback.Factory.Create(this, mBlurQuery));
                    // Every input event runs a query through mChange, so each keystroke sends its
                    // own request.
                    form.AddAttribute(15, "OnInput", EventCallback.Factory.Create<string>(this, mChange));
                    form.AddAttribute(16, "Value", query);
                    form.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => query = value));
                    // Gives the field an expression naming query, which form-bound inputs use to
                    // identify the field they edit.
                    form.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => query));
                    form.AddComponentReferenceCapture(19, component => refQuery = (MTextField<string>)component);
                    form.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCityIndex(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", ListBoxStyle);
            // The heading is rendered even when cities is null; nothing follows it in that case.
            builder.AddMarkupContent(2, "<div class=\"CitySubTitle\" style=\"margin-top:0;\">热门</div>");
            if (cities != null)
            {
                builder.OpenRegion(3);
                // hotCities is null until OnInitializedAsync finishes, and RenderCityChips then
                // renders an empty row.
                RenderCityChips(builder, hotCities, "col-3 col-md-2 pa-1");
                builder.CloseRegion();
                // Builds one group per capital letter, re-filtering the full list 26 times on each
                // render. A city whose SimplePinyin is "BJ" lands under B; a name starting with a
                // lowercase letter or a digit falls into no group, and a letter with no matches
                // gets no heading.
                foreach (var letter in "ABCDEFGHIJKLMNOPQRSTUVWXYZ")
                {
                    var letterCities = cities.Where(q => q.SimplePinyin.StartsWith(letter.ToString())).ToList();
                    if (letterCities.Count > 0)
                    {
                        // The same sequence numbers repeat on every loop pass, which is how Blazor
                        // expects frames built in a loop to be numbered.
                        builder.OpenElement(4, "div");
                        builder.AddAttribute(5, "class", "CitySubTitle");
                        builder.AddContent(6, letter);
                        builder.CloseElement();
                        builder.OpenRegion(7);
                        RenderCityChips(builder, letterCities, "col-4 col-md-3 pa-1");
                        builder.CloseRegion();
                    }
                }
            }
            builder.CloseElement();
        }

        private void RenderCityChips(RenderTreeBuilder builder, List<DtoDestinationCity>? list, string colClass)
        {
            builder.OpenComponent<MContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MRow>(2);
                container.AddAttribute(3, "Style", "text-align:center;");
                container.AddAttribute(4, "ChildContent", (RenderFragment)(row =>
                {
                    // A null list, such as hotCities before loading, yields an empty row rather
                    // than an exception.
                    if (list == null)
                    {
                        return;
                    }
                    foreach (var city in list)
                    {
                        row.OpenComponent<MCol>(5);
                        row.AddAttribute(6, "Class", colClass);
                        row.AddAttribute(7, "ChildContent", (RenderFragment)(col =>
                        {
                            col.OpenComponent<MChip>(8);
                            col.AddAttribute(9, "Outlined", true);
                            col.AddAttribute(10, "Small", true);
                            // C# gives each foreach pass a fresh city variable, so every chip's
                            // lambda captures its own city.
                            col.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => mClickCity(city)));
                            col.AddAttribute(12, "ChildContent", (RenderFragment)(chip => chip.AddContent(13, city.Name)));
                            col.CloseComponent();
                        }));
                        row.CloseComponent();
                    }
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderQueryResult(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", ListBoxStyle);
            // While any request is running, the spinner replaces the whole list.
            if (queryLoading)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "text-center");
                builder.OpenComponent<MProgressCircular>(4);
                builder.AddAttribute(5, "Size", (StringNumber)40);
                builder.AddAttribute(6, "Indeterminate", true);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<MContainer>(7);
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(container =>
                {
                    // An empty list shows NotFound, including before the first search has
                    // returned.
                    if (queryedCitiesAndAirports.Count > 0)
                    {
                        foreach (var city in queryedCitiesAndAirports)
                        {
                            container.OpenRegion(9);
                            RenderCityRow(container, city, "DestinationsRow", "color:#ccc");
                            container.CloseRegion();
                            // Each city row is followed by its own airports and then its nearby
                            // airports; in this dialog, nearby airports are listed without
                            // checking any control setting.
                            if (city.Airports != null)
                            {
                                foreach (var airport in city.Airports)
                                {
                                    container.OpenRegion(10);
                                    // Dialog picks pass a null approval city id.
                                    RenderAirportRow(container, airport, "机场", null);
                                    container.CloseRegion();
                                }
                            }
                            if (city.Nearby != null)
                            {
                                foreach (var airport in city.Nearby)
                                {
                                    container.OpenRegion(11);
                                    RenderAirportRow(container, airport, "临近机场", null);
                                    container.CloseRegion();
                                }
                            }
                        }
                    }
                    else if (!queryLoading)
                    {
                        container.OpenComponent<NotFound>(12);
                        container.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void RenderBottomSheet(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "BottomSheetBox");
            builder.OpenComponent<MSubheader>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MIcon>(4);
                header.AddAttribute(5, "Class", "mr-1");
                header.AddAttribute(6, "Small", true);
                header.AddAttribute(7, "ChildContent", (RenderFragment)(icon => icon.AddContent(8, "mdi-map-marker-radius-outline")));
                header.CloseComponent();
                header.AddMarkupContent(9, "<b>申请单内城市集合</b>");
            }));
            builder.CloseComponent();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "content");
            // Lists whatever mOpen, or an earlier dialog search, last put into
            // queryedCitiesAndAirports.
            foreach (var city in queryedCitiesAndAirports)
            {
                builder.OpenRegion(12);
                RenderCityRow(builder, city, "CityRow", "color:#ccc;");
                builder.CloseRegion();
                if (city.Airports != null)
                {
                    foreach (var airport in city.Airports)
                    {
                        builder.OpenRegion(13);
                        RenderAirportRow(builder, airport, "机场", null);
                        builder.CloseRegion();
                    }
                }
                // Nearby airports appear only when adjacent-airport control is on. They carry the
                // parent city's CityId, so the pick records which approval city they belong to.
                if (flightState.ControlInfo.BusinessTripControlAdjacentAirport && city.Nearby != null)
                {
                    foreach (var airport in city.Nearby)
                    {
                        builder.OpenRegion(14);
                        RenderAirportRow(builder, airport, "临近机场", city.CityId);
                        builder.CloseRegion();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCityRow(RenderTreeBuilder builder, DtoDestinationCity city, string rowClass, string disabledStyle)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            // A city without a code gets no click handler and is dimmed with disabledStyle; its
            // airports below stay clickable.
            if (!string.IsNullOrWhiteSpace(city.Code))
            {
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => mClickCity(city)));
            }
            else
            {
                builder.AddAttribute(3, "style", disabledStyle);
            }
            builder.OpenComponent<MChip>(4);
            builder.AddAttribute(5, "Label", true);
            builder.AddAttribute(6, "Small", true);
            builder.AddAttribute(7, "Color", "primary");
            builder.AddAttribute(8, "Class", "mr-2");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(chip => chip.AddContent(10, "城市")));
            builder.CloseComponent();
            builder.AddContent(11, " ");
            builder.AddContent(12, city.Name);
            builder.AddContent(13, " ");
            builder.AddContent(14, city.Code);
            builder.CloseElement();
        }

        private void RenderAirportRow(RenderTreeBuilder builder, DtoDestinationAirport airport, string tag, string? cityIdInApproval)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "AirportRow");
            // The whole row is the tap target; cityIdInApproval is captured per row.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => mClickAirportWithCity(airport, cityIdInApproval)));
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "blue--text mr-2");
            builder.AddContent(5, tag);
            builder.CloseElement();
            builder.AddContent(6, " ");
            builder.AddContent(7, airport.CityName);
            builder.AddContent(8, " ");
            builder.AddContent(9, airport.Name);
            builder.AddContent(10, " ");
            builder.AddContent(11, airport.Code);
            builder.CloseElement();
        }

        /// <summary>
        /// The typed value itself is ignored because ValueChanged has already written it to query.
        /// </summary>
        private async Task mChange(string value)
        {
            await mQuery();
        }

        /// <summary>
        /// A blank keyword sends no request and keeps the previous results. A failed response also
        /// leaves the old results in place, and so does the answer to a keyword that has since
        /// changed. The spinner stays until the last running request ends, even when one throws.
        /// </summary>
        private async Task mQuery()
        {
            if (!string.IsNullOrWhiteSpace(query))
            {
                // Captured before the await, so a later comparison can tell whether the field
                // changed meanwhile. Example: if the "sh" request returns after the user typed
                // "sha", its answer is dropped.
                var keyword = query;
                try
                {
                    // Incremented before the await, so overlapping calls keep the spinner on. With
                    // two calls the count goes 1, 2; the first to end leaves 1, still loading, and
                    // the second leaves 0, which turns loading off.
                    runningQueries++;
                    queryLoading = true;
                    var response = await _regionApi.GetDestinationCitiesAndAirportsAsync(keyword);
                    if (response.Success && keyword == query)
                    {
                        // Replaces the list wholesale instead of merging.
                        queryedCitiesAndAirports = response.Dto;
                    }
                }
                finally
                {
                    queryLoading = --runningQueries > 0;
                }
            }
        }

        /// <summary>
        /// Read and written only in mQuery, and counts the requests still running.
        /// </summary>
        private int runningQueries;

        private async Task mBlurQuery()
        {
            await mQuery();
            // ConfigureAwait(false) may resume off the renderer's context, which is why the
            // re-render below goes through InvokeAsync.
            await JS.InvokeVoidAsync(JsInteropConstants.Blur, refQuery.InputElement).ConfigureAwait(false);
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        /// <summary>
        /// Cities whose IsHot is true; a null or false IsHot leaves a city out.
        /// </summary>
        public List<DtoDestinationCity>? hotCities = null;

        /// <summary>
        /// The click lambdas call this without awaiting it, so the render Blazor does after the
        /// click may come before the layers close; the closing StateHasChanged renders the closed
        /// state.
        /// </summary>
        private async void mClickCity(DtoDestinationCity city)
        {
            _popSvc.ShowProgressCircular();
            // A null city code becomes an empty string; airport fields and CityIdInApproval stay
            // at their defaults.
            this.Value = new ModelSelectedRegion() { CityCode = city.Code ?? "", CityName = city.Name };
            // The parent's binding receives the new value before the layers close.
            await ValueChanged.InvokeAsync(this.Value);
            dialog = false;
            bottomSheet = false;
            _popSvc.HideProgressCircular();
            StateHasChanged();
        }

        /// <summary>
        /// cityIdInApproval is only non-null for nearby airports picked from the approval bottom
        /// sheet.
        /// </summary>
        private async Task mClickAirportWithCity(DtoDestinationAirport airport, string? cityIdInApproval = null)
        {
            _popSvc.ShowProgressCircular();
            // A fresh instance is built on every pick, so the parent gets a new reference rather
            // than a mutated one.
            this.Value = new ModelSelectedRegion()
            {
                CityIdInApproval = cityIdInApproval,
                CityCode = airport.Code,
                CityName = airport.CityName,
                AirportCode = airport.Code,
                AirportName = airport.Name,
            };
            // Raised before the layers close, as in mClickCity; the explicit StateHasChanged then
            // renders the closed state.
            await ValueChanged.InvokeAsync(this.Value);
            dialog = false;
            bottomSheet = false;
            _popSvc.HideProgressCircular();
            StateHasChanged();
        }

        [Parameter]
        public EventCallback<ModelSelectedRegion> ValueChanged { get; set; }

        [Parameter]
        public bool PopLayer { get; set; }

        [Parameter]
        public EventCallback<bool> PopLayerChanged { get; set; }

        IDisposable? registration;

        protected override void OnAfterRender(bool firstRender)
        {
            // Registered once, after the first render; the returned handle is kept so Dispose can
            // unregister it.
            if (firstRender)
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }

        /// <summary>
        /// Navigation away while a layer is open closes the layer. If the stored token is
        /// non-blank, the navigation is also cancelled, so that navigation only closes the layer;
        /// with no token it goes ahead. With no layer open, nothing changes.
        /// </summary>
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {
            if(dialog || bottomSheet)
            {
                dialog = false;
                bottomSheet = false;
                if(!string.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)))
                {
                    context.PreventNavigation();
                }
                StateHasChanged();
            }
            return ValueTask.CompletedTask;
        }

        public void Dispose()
        {
            dialog = false;
            // registration is null if the component never rendered, hence the conditional call.
            registration?.Dispose();
        }

        protected override async Task OnInitializedAsync()
        {
            // Fetches only when the injected list is null or empty. If GetCities throws, the
            // exception is swallowed and cities keeps its previous value, so the index shows just
            // the hot heading.
            if (cities == null || cities.Count == 0)
            {
                try
                {
                    queryLoading = true;
                    // Renders the loading state before the await, so a spinner can show while the
                    // list loads.
                    this.StateHasChanged();
                    cities = await _destinationSvc.GetCities();
                }
                catch
                {
                }
                finally
                {
                    queryLoading = false;
                }
            }
            // Runs whether or not the load succeeded; it yields null when cities is still null.
            hotCities = cities?.Where(q => q.IsHot == true).ToList();
        }

        [Parameter]
        public string[]? DestinationsCodes { get; set; }

        [Parameter]
        public string[]? Trips { get; set; }

        private async Task mOpen()
        {
            _popSvc.ShowProgressCircular();
            try
            {
                // Both conditions must hold for the bottom sheet; any missing link in the chain
                // leads to the fullscreen dialog instead.
                if (
                    flightState?.SearchRq?.Approval != null &&
                    flightState?.ControlInfo?.BusinessTripControlTripPlace == true
                )
                {
                    // The sheet opens before the request finishes, so it first shows whatever the
                    // shared list already holds.
                    this.bottomSheet = true;
                    this.dialog = false;
                    // Each city id becomes a string, and a null id becomes "". For ids 10 and 20
                    // this gives "10,20", which is sent as the keyword to the same lookup the
                    // search uses; a missing CityList sends an empty keyword.
                    var approvalCities = flightState?.SearchRq?.Approval?.CityList?.Select(q => q.CityId?.ToString() ?? "").ToList();
                    var response = await _regionApi.GetDestinationCitiesAndAirportsAsync(string.Join(',', approvalCities ?? new List<string>()));
                    if (response.Success)
                    {
                        // A failed response keeps the earlier list, which may hold results from a
                        // previous dialog search.
                        queryedCitiesAndAirports = response.Dto;
                    }
                }
                else
                {
                    // No request is made here; the dialog opens on its current query and results.
                    dialog = true;
                    bottomSheet = false;
                }
            }
            finally
            {
                // Hidden on every path, also when the approval-city lookup throws.
                _popSvc.HideProgressCircular();
            }
        }
    }
}
