/*
 * Handles flight ticket apply requests under /Order/FlightTicketApply: creating an exchange apply,
 * reading an apply's details and cancelling one. Creating follows the same set-then-remove
 * businesssign header sequence as OrderApi.BookOrder, so the header is present only for that POST.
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
    public class TicketApplyApi
    {
        private readonly HttpClient _client;

        public TicketApplyApi(HttpClient client)
        {
            _client = client;
        }

        public async Task<DtoRes<DtoTicketApplyResponse>> CreateTicketExchangeApply(DtoCreateTicketExchangeApplyReq request, string businessSign)
        {
            // Removing first means Add never stacks a second businesssign value onto one already
            // on the shared client.
            _client.DefaultRequestHeaders.Remove("businesssign");
            _client.DefaultRequestHeaders.Add("businesssign", businessSign);
            var res = await HttpHelper.PostObjAsync<DtoTicketApplyResponse>(_client, "/Order/FlightTicketApply/CreateTicketExchangeApply", request);
            _client.DefaultRequestHeaders.Remove("businesssign");
            return res;
        }

        /// <summary>
        /// 获取机票申请详情
        /// </summary>
        /// <param name="id">机票申请单ID</param>
        /// <returns>机票申请详情</returns>
        public async Task<DtoRes<DtoTicketApplyDetail>> GetTicketApplyDetail(Guid id)
        {
            // The Guid's string form is appended directly as the id query value.
            return await HttpHelper.GetObjAsync<DtoTicketApplyDetail>(_client, "/Order/FlightTicketApply/GetTicketApplyDetail?id=" + id);
        }

        /// <summary>
        /// 取消申请
        /// </summary>
        /// <param name="req">取消申请验证信息</param>
        /// <returns>取消申请结果</returns>
        public async Task<DtoRes<DtoCancelApplyReq>> CancelApply(DtoCancelApplyReq req)
        {
            // The result is typed with the request DTO DtoCancelApplyReq, so callers read the
            // response through that type.
            return await HttpHelper.PostObjAsync<DtoCancelApplyReq>(_client, "/Order/FlightTicketApply/TicketApplyCancel", req);
        }
    }
}
