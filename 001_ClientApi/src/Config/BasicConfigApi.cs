/*
 * Reads basic configuration through one HttpClient, built by the factory in the constructor,
 * either as key-value rows or as a paged list.
 */
using Commom;
using Shares;
using Shares.Dtos.Client;
using Shares.Models;

namespace ClientApi.Config;

public class BasicConfigApi
{
    private HttpClient _client;

    public BasicConfigApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<List<DtoBasicConfigKVRow>>> GetBasicConfigKV(string parentCode = "")
    {
        // The code is appended as-is, so the default empty string sends "parentCode=" with no
        // value.
        return await _client.GetObjAsync<List<DtoBasicConfigKVRow>>("/Config/BasicConfig/GetBasicConfigKV?parentCode=" + parentCode);
    }
    public async Task<DtoRes<DtoListRes<DtoBasicConfig>>> GetBasicConfigList(Guid? parentId = null, string searchKey = null, int pageNum = 1, int pageSize = 10)
    {
        // Null parentId and searchKey interpolate as empty text, e.g. defaults give
        // "parentId=&pageNum=1&pageSize=10&searchKey=".
        return await _client.GetObjAsync<DtoListRes<DtoBasicConfig>>($"/Config/BasicConfig/GetBasicConfigList?parentId={parentId}&pageNum={pageNum}&pageSize={pageSize}&searchKey={searchKey}");
    }
}
