/*
 * Sends order requests (booking, cancelling, listing, details, a payability check and an exchange
 * search) through the injected HttpClient, mostly as POSTs via HttpHelper.PostObjAsync. Only
 * BookOrder touches the client's shared default headers, adding a businesssign header for its one
 * call.
 */
using Commom;
using Shares.Dtos.DM;
using Shares.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiroNex.Order
{
    public class OrderApi
    {
        private readonly HttpClient _client;

        public OrderApi(HttpClient client)
        {
            _client = client;
        }

        public async Task<DtoRes<DtoBookOrderResponse>> BookOrder(DtoBookOrderRequest request, string businessSign)
        {
            // Removing before adding means a value already on the client is replaced rather than
            // joined by a second businesssign value.
            _client.DefaultRequestHeaders.Remove("businesssign");
            _client.DefaultRequestHeaders.Add("businesssign", businessSign);
            var res = await HttpHelper.PostObjAsync<DtoBookOrderResponse>(_client, "/Order/BookOrder", request);
            // Clearing the header afterwards keeps the signature from riding along on later calls
            // made with the same HttpClient.
            _client.DefaultRequestHeaders.Remove("businesssign");
            return res;
        }

        public async Task<DtoRes<string>> CancelOrder(DtoCancelOrderRequest request)
        {
            return await HttpHelper.PostObjAsync<string>(_client, "/Order/CancelOrder", request);
        }

        public async Task<DtoRes<DtoListRes<DtoOneOrder>>> GetOrders(DtoOrdersRequest request)
        {
            return await HttpHelper.PostObjAsync<DtoListRes<DtoOneOrder>>(_client, "/Order/MyOrders", request);
        }

        public async Task<DtoRes<DtoClientOrderDetail>> GetOrderDetail(Guid id)
        {
            return await HttpHelper.GetObjAsync<DtoClientOrderDetail>(_client, $"/Order/GetOrderDetail?OrderId={id}");
        }

        public async Task<DtoRes<DtoOrderCanPayResponse>> OrderCanPay(Guid orderId,Guid flightTicketApplyId)
        {
            // The two ids are packed into a DtoOrderCanPayRequest here, so callers pass only the
            // Guids.
            return await HttpHelper.PostObjAsync<DtoOrderCanPayResponse>(_client, "/Order/OrderCanPay", new DtoOrderCanPayRequest
            {
                OrderId = orderId,
                FlightTicketApplyId = flightTicketApplyId
            });
        }

        #region 改签

        public async Task<DtoRes<DtoFlightExchangeRouteRes>> FlightExchangeSearch(DtoOrderFlightExchangeSearchReq req)
        {
            return await HttpHelper.PostObjAsync<DtoFlightExchangeRouteRes>(_client, "/Order/FlightExchangeSearch", req);
        }

        #endregion
    }
}
