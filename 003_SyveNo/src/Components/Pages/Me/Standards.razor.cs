/*
 * Renders an authorized page that shows the signed-in user's domestic flight travel standards as a
 * list of cards. OnInitialized sets the status bar. OnParametersSetAsync then loads the user info,
 * asks FlightStandardApi for the standards of the user's current organization, and stores the
 * Config list in standards. BuildRenderTree draws an app bar with a back button and a single tab,
 * then a scrolling main area. In that area RenderStandard turns each standard entry into zero or
 * more cards through AddCard. If loading does not finish synchronously, the first render has no
 * standards, and the cards appear on the render that follows the await.
 */
using BlazorComponent;
using ClientApi.Order;
using SyveNo.Components.Layout;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using OneOf.Types;
using Shares.Dtos.Client;
using Shares.Enums;

namespace SyveNo.Components.Pages.Me
{
    [Route("/standards")]
    [Authorize]
    public class Standards : ComponentBase
    {
        [Inject]
        private UserService _userSvc { get; set; } = null!;
        [Inject]
        private FlightStandardApi _flightStandardApi { get; set; } = null!;

        /// <summary>
        /// Reassigned on every parameter pass. When it is null, no standards request is made and
        /// standards keeps whatever it already held.
        /// </summary>
        private ModelUserInfo userInfo;

        /// <summary>
        /// Stays null until a successful response with a Dto arrives. BuildRenderTree treats null
        /// and empty the same way and then renders only the two spacer divs.
        /// </summary>
        private List<DtoDomesticFlightStandardConfigInfo> standards;

        [Inject]
        private IJSRuntime _js { get; set; } = null!;
        [Inject]
        private IPopupService _popSvc { get; set; } = null!;
        /// <summary>
        /// Bound two-way to MTabs through Value and ValueChanged. Only the "flight" tab exists, so
        /// the value starts on that tab and can only be set back to it.
        /// </summary>
        StringNumber tab = "flight";

        /// <summary>
        /// Sequence numbers are fixed literals rather than counters, so Blazor's diff can match the
        /// same frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MAppBar>(0);
            builder.AddComponentParameter(1, "Color", "primarybg");
            builder.AddComponentParameter(2, "Dark", true);
            builder.AddComponentParameter(3, "Dense", true);
            builder.AddComponentParameter(4, "Prominent", true);
            builder.AddComponentParameter(5, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MButton>(7);
                bar.AddComponentParameter(8, "Icon", true);
                // The click handler discards the ValueTask from the JS call, so going back through
                // browser history is not awaited and the handler returns at once.
                bar.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    _ = _js.InvokeVoidAsync("history.back");
                }));
                bar.AddComponentParameter(10, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MIcon>(11);
                    button.AddComponentParameter(12, "ChildContent", (RenderFragment)(icon => icon.AddContent(13, "mdi-chevron-left")));
                    button.CloseComponent();
                }));
                bar.CloseComponent();
                bar.OpenComponent<MAppBarTitle>(14);
                bar.AddComponentParameter(15, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(16, "我的差旅标准")));
                bar.CloseComponent();
            }));
            builder.AddComponentParameter(17, "ExtensionContent", (RenderFragment)(extension =>
            {
                extension.OpenComponent<MTabs>(18);
                extension.AddComponentParameter(19, "AlignWithTitle", true);
                extension.AddComponentParameter(20, "SliderColor", "yellow");
                extension.AddComponentParameter(21, "Value", tab);
                // Creating the callback with this as its receiver makes the component re-render
                // after tab is updated, which passes the new value back into Value.
                extension.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, value => tab = value));
                extension.AddComponentParameter(23, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<MTab>(24);
                    tabs.AddComponentParameter(25, "Value", (StringNumber)"flight");
                    tabs.AddComponentParameter(26, "ChildContent", (RenderFragment)(item => item.AddMarkupContent(27, "机票")));
                    tabs.CloseComponent();
                }));
                extension.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MMain>(28);
            builder.AddComponentParameter(29, "style", "height: calc(100vh - 144px);  overflow-y: scroll; background:#e9eaee  ");
            builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(main =>
            {
                main.AddMarkupContent(31, "<div style=\"height:10px;\"></div>");
                // Each standard is rendered with the same sequence numbers inside RenderStandard.
                // Repeating them in a loop is how Blazor expects iterated content to be emitted.
                if (standards != null && standards.Count > 0)
                {
                    foreach (var s in standards)
                    {
                        RenderStandard(main, s);
                    }
                }
                main.AddMarkupContent(32, "<div style=\"height:50px;\"></div>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one card for each non-null sub-config, always in this order: not-allowed routes,
        /// advance booking, cabin class, discount limit, low price. A standard whose sub-configs
        /// are all null contributes nothing. Each branch passes its own region sequence, 0 to 7, to
        /// AddCard, so each card kind keeps a stable identity across renders.
        /// </summary>
        private static void RenderStandard(RenderTreeBuilder builder, DtoDomesticFlightStandardConfigInfo s)
        {
            if (s.NotAllowedToFlyConfig != null)
            {
                // An absent or empty route list shows a general card with only the control method.
                // Otherwise every restricted route is listed above the control method.
                if (s.NotAllowedToFlyConfig.CityList == null || s.NotAllowedToFlyConfig.CityList.Count == 0)
                {
                    AddCard(builder, 0,
                        title => title.AddMarkupContent(0, "不允许预订机票"),
                        text =>
                        {
                            text.AddMarkupContent(0, "超标管控方式：");
                            text.AddContent(1, s.NotAllowedToFlyConfig.ControlMethod);
                        });
                }
                else
                {
                    AddCard(builder, 1,
                        title => title.AddMarkupContent(0, "不允许预订机票"),
                        text =>
                        {
                            text.AddMarkupContent(0, "以下航线不允许预订机票\r\n");
                            // Each route becomes a div reading departure, " - ", arrival; a route
                            // from A to B renders as "A - B". The frames inside the loop repeat
                            // sequences 1 to 4 for every item.
                            foreach (var c in s.NotAllowedToFlyConfig.CityList)
                            {
                                text.OpenElement(1, "div");
                                text.AddContent(2, c.DepartureCity);
                                text.AddContent(3, " - ");
                                text.AddContent(4, c.ArrivalCity);
                                text.CloseElement();
                            }
                            text.AddMarkupContent(5, "超标管控方式：");
                            text.AddContent(6, s.NotAllowedToFlyConfig.ControlMethod);
                        });
                }
            }
            if (s.BookedInAdvanceConfig != null)
            {
                // A Discount at or below zero selects the plain advance-days card, so Day 3 gives
                // the title 提前3天预订. A positive Discount such as 5 instead yields the text
                // 未提前3天预订必须预订5折以下舱位, followed by the control method.
                if (s.BookedInAdvanceConfig.Discount <= 0)
                {
                    AddCard(builder, 2,
                        title =>
                        {
                            title.AddMarkupContent(0, "提前");
                            title.AddContent(1, s.BookedInAdvanceConfig.Day);
                            title.AddMarkupContent(2, "天预订");
                        },
                        text =>
                        {
                            text.AddMarkupContent(0, "超标管控方式：");
                            text.AddContent(1, s.BookedInAdvanceConfig.ControlMethod);
                        });
                }
                else
                {
                    AddCard(builder, 3,
                        title => title.AddMarkupContent(0, "提前预订管控"),
                        text =>
                        {
                            text.AddMarkupContent(0, "未提前");
                            text.AddContent(1, s.BookedInAdvanceConfig.Day);
                            text.AddMarkupContent(2, "天预订必须预订");
                            text.AddContent(3, s.BookedInAdvanceConfig.Discount);
                            // Added as markup so that the <br> becomes a real line break. The \r\n
                            // around it is only whitespace in HTML.
                            text.AddMarkupContent(4, "折以下舱位<br>\r\n超标管控方式：");
                            text.AddContent(5, s.BookedInAdvanceConfig.ControlMethod);
                        });
                }
            }
            if (s.ClassesAllowedConfig != null)
            {
                AddCard(builder, 4,
                    title => title.AddMarkupContent(0, "舱位级别控制"),
                    text =>
                    {
                        text.AddMarkupContent(0, "仅能预订 ");
                        // Cabins are listed by the enum's ToString names joined with commas, e.g.
                        // "经济舱,公务舱". A null AllowedCabinList throws here, and an empty one
                        // shows "仅能预订 " with nothing after it.
                        text.AddContent(1, string.Join(",", s.ClassesAllowedConfig.AllowedCabinList.Select(q => q.ToString()).ToList()));
                        text.AddMarkupContent(2, "<br>\r\n超标管控方式：");
                        text.AddContent(3, s.ClassesAllowedConfig.ControlMethod);
                    });
            }
            if (s.DiscountLimitConfig != null)
            {
                AddCard(builder, 5,
                    title => title.AddMarkupContent(0, "折扣限制"),
                    text =>
                    {
                        // Discount is rendered as text between two fixed phrases, so a value of 7
                        // shows as 普通经济舱只能预订7折以下 followed by a line break and the control method.
                        text.AddMarkupContent(0, "普通经济舱只能预订");
                        text.AddContent(1, s.DiscountLimitConfig.Discount);
                        text.AddMarkupContent(2, "折以下<br>\r\n超标管控方式：");
                        text.AddContent(3, s.DiscountLimitConfig.ControlMethod);
                    });
            }
            if (s.LowPriceControlConfig != null)
            {
                // Only 全天最低价 and 航班最低价 produce a card. Any other LowPriceType value renders
                // nothing for this section.
                if (s.LowPriceControlConfig.LowPriceType == EnumLowPriceType.全天最低价)
                {
                    AddCard(builder, 6,
                        title => title.AddMarkupContent(0, "全天最低价管控"),
                        text =>
                        {
                            text.AddMarkupContent(0, "超标管控方式：");
                            text.AddContent(1, s.LowPriceControlConfig.ControlMethod);
                        });
                }
                else if (s.LowPriceControlConfig.LowPriceType == EnumLowPriceType.航班最低价)
                {
                    AddCard(builder, 7,
                        title => title.AddMarkupContent(0, "航班最低价管控"),
                        text =>
                        {
                            text.AddMarkupContent(0, "超标管控方式：");
                            text.AddContent(1, s.LowPriceControlConfig.ControlMethod);
                        });
                }
            }
        }

        /// <summary>
        /// Wraps a white, flat MCard holding the given title and text fragments inside a region.
        /// OpenRegion gives the inner frames their own sequence space. That lets every card reuse 0
        /// to 8 inside, while the caller's sequence argument tells the card kinds apart.
        /// </summary>
        private static void AddCard(RenderTreeBuilder builder, int sequence, RenderFragment title, RenderFragment text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MCard>(0);
            builder.AddComponentParameter(1, "Color", "#ffffff");
            builder.AddComponentParameter(2, "Elevation", (StringNumber)0);
            builder.AddComponentParameter(3, "Class", "ma-2");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MCardTitle>(5);
                card.AddComponentParameter(6, "ChildContent", title);
                card.CloseComponent();
                card.OpenComponent<MCardText>(7);
                card.AddComponentParameter(8, "ChildContent", text);
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs after OnInitialized and again whenever parameters are set. User info is fetched
        /// first because its current organization id selects which standards to request. A failed
        /// response or a null Dto leaves standards unchanged, so the page keeps showing what it
        /// rendered before.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            userInfo = await _userSvc.GetUserInfo();
            if (userInfo != null)
            {
                var response = await _flightStandardApi.GetDomesticFlightStandard(userInfo.CurrentOrganization.Id);
                if (response.Success && response.Dto != null)
                {
                    standards = response.Dto.Config;
                }
            }
        }
        protected override void OnInitialized()
        {
            // Sets the status bar once when the component is created, before the asynchronous load
            // in OnParametersSetAsync begins.
            StatusBarHelper.SetPrimaryBar();
            base.OnInitialized();
        }
    }
}
