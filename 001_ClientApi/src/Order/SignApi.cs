/*
 * Posts booking and ticket-exchange request DTOs through a factory-built HttpClient. Each call
 * returns the string the server produces for that request.
 */
using Commom;
using Shares.Dtos.DM;

namespace ClientApi.Order;

public class SignApi
{
    private HttpClient _client;

    public SignApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<string>> BookOrderSign(DtoBookOrderRequest request)
    {
        return await _client.PostObjAsync<string>("/Order/Sign/BookOrderSign", request);
    }
    public async Task<DtoRes<string>> CreateExchangeApplySign(DtoCreateTicketExchangeApplyReq request)
    {
        return await _client.PostObjAsync<string>("/Order/Sign/CreateTicketExchangeApplySign", request);
    }
}
