/*
 * Manages configuration users and their credentials over one HttpClient, which the factory builds
 * from the ClientInfo in the constructor. Reads and the credential list go as GET query strings,
 * saves go as POST bodies, and removal uses DELETE.
 */
using Commom;
using Shares.Dtos.Client;
using Shares.Models;

namespace ClientApi.Config;

public class UserApi
{
    private HttpClient _client;

    public UserApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<DtoListRes<DtoUser>>> GetUsers(int pageNum = 1, int pageSize = 10, Guid? organizationId = null, Guid? settlementEntityId = null, Guid? roleId = null, string searchKey = null)
    {
        // All six parameters are always sent; each null filter interpolates as an empty value, so
        // the defaults give "organizationId=&settlementEntityId=&roleId=&searchKey=".
        return await _client.GetObjAsync<DtoListRes<DtoUser>>($"/Config/User/GetUserList?pageNum={pageNum}&pageSize={pageSize}&organizationId={organizationId}&settlementEntityId={settlementEntityId}&roleId={roleId}&searchKey={searchKey}");
    }
    public async Task<DtoRes<DtoUser>> GetUser(string userId = null)
    {
        // A null userId leaves "userId=" empty, and any value is appended without URL encoding.
        return await _client.GetObjAsync<DtoUser>("/Config/User/GetUser?userId=" + userId);
    }

    public async Task<DtoRes<DtoPageList<DtoUserCredential>>> GetCredentialsList(Guid? userId = null, Guid? key = null, string searchKey = null, int pageNum = 1, int pageSize = 10)
    {
        // Null userId, key and searchKey go out as empty values, and pageNum and pageSize default
        // to 1 and 10.
        return await _client.GetObjAsync<DtoPageList<DtoUserCredential>>($"/Config/User/GetUserCredentialsList?userId={userId}&key={key}&pageNum={pageNum}&pageSize={pageSize}&searchKey={searchKey}");
    }
    public async Task<DtoRes<DtoUserCredential>> GetCredential(Guid id)
    {
        return await _client.GetObjAsync<DtoUserCredential>("/Config/User/GetUserCredentials?id=" + id);
    }
    public async Task<DtoRes<Guid>> SetCredential(Guid? id, DtoSetUserCredential dto)
    {
        // A null id sends "id=" with no value, and the credential fields travel in the POST body.
        // The result is a Guid.
        return await _client.PostObjAsync<Guid>($"/Config/User/SetUserCredentials?id={id}", dto);
    }
    public async Task<DtoRes<bool>> DeleteCredential(Guid id)
    {
        // Unlike the other calls here, this one sends an HTTP DELETE.
        return await _client.DeleteObjAsync<bool>("/Config/User/DeleteUserCredentials?id=" + id);
    }
    public async Task<DtoRes<bool>> UpdateMyUser(DtoUpdateMyUserRequest request)
    {
        return await _client.PostObjAsync<bool>("/Config/User/UpdateMyUser", request);
    }
}
