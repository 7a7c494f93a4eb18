/*
 * Wraps the authorization endpoints over one HttpClient, which the supplied factory builds once
 * from the ClientInfo in the constructor. GetToken posts the request as the body, and the other
 * two are parameterless GETs that yield a string.
 */
using Commom;
using Shares.Dtos.Client;

namespace ClientApi.Basic;

public class AuthorizeApi
{
    private readonly HttpClient _client;
    
    public AuthorizeApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<string>> GetToken(GetTokenRequest request)
    {
        return await _client.PostObjAsync<string>("Basic/Authorize/GetToken", request);
    }

    public async Task<DtoRes<string>> GetPublicKey()
    {
        return await _client.GetObjAsync<string>("/Basic/Authorize/GetPublicKey");
    }

    public async Task<DtoRes<string>> GetTokenSign()
    {
        return await _client.GetObjAsync<string>("/Basic/Authorize/GetTokenSign");
    }
}
