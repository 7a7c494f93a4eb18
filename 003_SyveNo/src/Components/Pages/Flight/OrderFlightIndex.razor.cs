/*
 * Lists flight orders a page at a time in an infinite scroll, with a filter panel that narrows
 * them. filterRequest holds all the state: OnLoad sends it to the order API, adds the results to
 * _items and moves to the next page. Filter turns the picked DateOnly values into DateTimeOffset
 * bounds, goes back to page 1, empties the list and sets a new mInfiniteScrollKey.
 * ResetFilterRequest clears the fields and then runs Filter.
 */
using Masa.Blazor.Presets;
using System.Linq.Expressions;
using BlazorComponent;
using MiroNex;
using MiroNex.Order;
using SyveNo.Components.Shared.Pay;
using SyveNo.Models;
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Components.Shared.Form;

namespace SyveNo.Components.Pages.Flight
{
    public partial class OrderFlightIndex : ComponentBase
    {
        [Inject] private IJSRuntime _js { get; set; } = null!;
        [Inject] private MiroNex.Order.OrderApi _orderApi { get; set; } = null!;
        [Inject] private IPopupService _popSvc { get; set; } = null!;
        private List<DtoOneOrder> _items = new();
        private MVirtualScroll<DtoOneOrder>? _vs;
        /// <summary>
        /// Paging starts at page 1 with 20 orders per page; OnLoad raises PageNum after each
        /// successful load.
        /// </summary>
        private ModelOrdersRequest filterRequest { get; set; } = new ModelOrdersRequest
        {
            PageNum = 1,
            PageSize = 20,
            OrderType=EnumOrderType.机票,
            OrderDateType= EnumOrderDateType.预订日期
        };

        public List<ModelSelectOption<EnumOrderDateType>> dateTypeOptions { get; set; } = new List<ModelSelectOption<EnumOrderDateType>>();
        public List<ModelSelectOption<EnumTravelMode?>> travelModeOptions { get; set; } = new List<ModelSelectOption<EnumTravelMode?>>();

        /// <summary>
        /// Filter sets this to the current time, so each filter run gives it a new value.
        /// </summary>
        private DateTime mInfiniteScrollKey { get; set; }

        private bool filterShow { get; set; }

        /// <summary>
        /// True when any date, text field or travel mode is set. OrderDateType is not counted, so
        /// changing only the date type still reads as unfiltered.
        /// </summary>
        public bool IsFilter
        {
            get
            {
                if (filterRequest.BeginDateOnly!=default ||
                    filterRequest.EndDateOnly!=default ||
                    !string.IsNullOrWhiteSpace(filterRequest.PassengerName) ||
                    !string.IsNullOrWhiteSpace(filterRequest.OrderNo) ||
                    filterRequest.TravelMode!=null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Adds a suffix to each date part, for example Month with 3 gives "3月". Any other
        /// precision throws.
        /// </summary>
        private static string CustomFormatter(DatePrecision type, int value)
        {
            return type switch
            {
                DatePrecision.Year => $"{value}年",
                DatePrecision.Month => $"{value}月",
                DatePrecision.Day => $"{value}日",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }

        protected override async Task OnInitializedAsync()
        {
            StatusBarHelper.SetPrimaryBar();
            // The returned string is not used.
            await _js.InvokeAsync<string>("getPageReferrer");

            dateTypeOptions.Add(new ModelSelectOption<EnumOrderDateType>
            {
                Title = "预订日期",
                Value = EnumOrderDateType.预订日期
            });
            dateTypeOptions.Add(new ModelSelectOption<EnumOrderDateType>
            {
                Title = "出发日期",
                Value = EnumOrderDateType.相关日期
            });

            // A null value means no travel mode filter, and IsFilter treats null the same way.
            travelModeOptions.Add(new ModelSelectOption<EnumTravelMode?>
            {
                Title = "全部",
                Value = null,
            });
            travelModeOptions.Add(new ModelSelectOption<EnumTravelMode?>
            {
                Title = "因公",
                Value = EnumTravelMode.因公,
            });
            travelModeOptions.Add(new ModelSelectOption<EnumTravelMode?>
            {
                Title = "因私",
                Value = EnumTravelMode. 因私,
            });
        }

        /// <summary>
        /// Asks for the page in PageNum and appends it to the items already loaded. A page with no
        /// orders reports Empty. If the API result is not successful, the status is left unchanged
        /// and PageNum does not move, so the same page is asked for again. Any exception reports
        /// Error.
        /// </summary>
        private async Task OnLoad(InfiniteScrollLoadEventArgs args)
        {
            try
            {
                var res = await _orderApi.GetOrders(filterRequest.ToDto());
                if (res.Success)
                {
                    var orders = res.Dto.List;
                    args.Status = orders.Count == 0
                        ? InfiniteScrollLoadStatus.Empty
                        : InfiniteScrollLoadStatus.Ok;

                    _items.AddRange(orders);
                    // This only runs after a success, so a failed request never skips a page.
                    filterRequest.PageNum = filterRequest.PageNum + 1;
                }
            }
            catch
            {
                args.Status = InfiniteScrollLoadStatus.Error;
            }
        }

        private void Filter()
        {
            // Both bounds use the zone's base offset. For example, a BeginDateOnly of 2 March in a
            // +08:00 zone gives 2 March 00:00 +08:00.
            var localZone=TimeZoneInfo.Local;
            filterRequest.PageNum = 1;
            // An unset DateOnly (its default value) clears the matching bound rather than sending
            // a date.
            if (filterRequest.BeginDateOnly!=default)
            {
                filterRequest.BeginDate = new DateTimeOffset(filterRequest.BeginDateOnly.Year, 
                    filterRequest.BeginDateOnly.Month, filterRequest.BeginDateOnly.Day, 0,0,0,
                    localZone.BaseUtcOffset);
            }
            else
            {
                filterRequest.BeginDate = null;
            }
            if (filterRequest.EndDateOnly!=default)
            {
                filterRequest.EndDate = new DateTimeOffset(filterRequest.EndDateOnly.Year,
                    filterRequest.EndDateOnly.Month, filterRequest.EndDateOnly.Day, 0, 0, 0,
                    localZone.BaseUtcOffset);
            }
            else
            {
                filterRequest.EndDate = null;
            }
            
            // Old results are dropped because paging starts again at page 1.
            _items = new List<DtoOneOrder>();
            filterShow = false;
            // Gives a new key so anything keyed on it is rebuilt and starts loading again.
            mInfiniteScrollKey = DateTime.Now;
        }

        private void ResetFilterRequest()
        {
            filterRequest.OrderNo = null;
            filterRequest.PassengerName = null;
            filterRequest.OrderDateType = EnumOrderDateType.预订日期;
            filterRequest.EndDateOnly = default;
            filterRequest.BeginDateOnly = default;
            // For the nullable TravelMode, default is null, meaning no travel mode filter.
            filterRequest.TravelMode = default;
            Filter();
        }
        public class ModelOrdersRequest:DtoOrdersRequest
        {
            [JsonIgnore]
            public DateOnly BeginDateOnly { get; set; }
            [JsonIgnore]
            public DateOnly EndDateOnly { get; set; }
            
            /// <summary>
            /// Returns this same object typed as the base class, not a copy, so later changes such
            /// as PageNum are seen through it.
            /// </summary>
            public DtoOrdersRequest ToDto()
            {
                return this;
            }

        }
    }
}
