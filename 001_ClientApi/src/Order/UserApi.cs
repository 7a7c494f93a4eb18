/*
 * Lists order users and their credentials as paged GETs through one HttpClient built by the
 * factory in the constructor.
 */
using Commom;
using Shares.Dtos.Client;
using Shares.Enums;

namespace ClientApi.Order;

public class UserApi
{
    private HttpClient _client;

    public UserApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<DtoPageList<DtoOrderUser>>> GetUserList(int pageNum = 1, int pageSize = 10, string searchKey = "")
    {
        return await _client.GetObjAsync<DtoPageList<DtoOrderUser>>($"/Order/User/GetUserList?pageNum={pageNum}&pageSize={pageSize}&searchKey={searchKey}");
    }
    public async Task<DtoRes<DtoPageList<DtoOrderUserCredential>>> GetUserCredentialList(DtoOrderUserCredentialReq req)
    {
        // TravelMode is cast to int?, so an unset mode sends an empty value and a set one sends
        // its number. SearchKey, Key and Id are interpolated unencoded.
        return await _client.GetObjAsync<DtoPageList<DtoOrderUserCredential>>($"/Order/User/GetUserCredentialsList?pageNum={req.PageNum}&pageSize={req.PageSize}&searchKey={req.SearchKey}&travelMode={(int?)req.TravelMode}&key={req.Key}&Id={req.Id}");
    }
}
