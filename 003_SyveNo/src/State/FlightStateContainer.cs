/*
 * Holds flight booking state shared between components: the flight control config, the current
 * search request, the search results, and the exchange and refund requests. Every property setter
 * raises OnChange so subscribers can react. Changing those objects in place, such as adding
 * results to SearchRss, raises nothing.
 */
using Shares.Dtos.Client;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Models;

namespace SyveNo.State
{
    public class FlightStateContainer
    {
        private DtoDomesticFlightConfigInfo controlInfo = new DtoDomesticFlightConfigInfo();
        public DtoDomesticFlightConfigInfo ControlInfo
        {
            get => controlInfo;
            set
            {
                controlInfo = value;
                NotifyStateChanged();
            }
        }
        private FlightSearchRqModel searchRq = new FlightSearchRqModel();
        public FlightSearchRqModel SearchRq
        {
            get => searchRq;
            set
            {
                searchRq = value;
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Unlike the other properties, this starts as null, so readers must check it before use.
        /// </summary>
        private List<FlightSearchRsModel>? searchRss;
        public List<FlightSearchRsModel>? SearchRss
        {
            get => searchRss;
            set
            {
                searchRss = value;
                NotifyStateChanged();
            }
        }
        private ModelExchangeOrRefundReq exchangeRq = new();
        public ModelExchangeOrRefundReq ExchangeRq
        {
            get => exchangeRq;
            set
            {
                exchangeRq = value;
                NotifyStateChanged();
            }
        }

        private ModelExchangeOrRefundReq refundRq=new();
        public ModelExchangeOrRefundReq RefundRq
        {
            get => refundRq;
            set
            {
                refundRq = value;
                NotifyStateChanged();
            }
        }

        public event Action OnChange;
        /// <summary>
        /// Invoking with a null check lets setters run even when nothing has subscribed.
        /// </summary>
        private void NotifyStateChanged() => OnChange?.Invoke();
    }
}
