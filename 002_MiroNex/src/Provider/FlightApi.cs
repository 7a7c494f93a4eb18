using Commom;
using Shares.Dtos.DM;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MiroNex.Provider;

/// <summary>
/// Each method maps to one backend path. The relative paths rely on the HttpClient's BaseAddress.
/// </summary>
public class FlightApi
{
    private readonly HttpClient _client;

    public FlightApi(HttpClient client)
    {
        _client = client;
    }

    #region 航班信息

    /// <summary>
    /// 获取指定条件的航班列表方法
    /// </summary>
    /// <param name="request">包含航班查询条件的请求参数</param>
    /// <returns>异步返回航班列表信息</returns>
    public async Task<DtoRes<List<ModelOneFlightRoute>>> GetFlightList(DtoFlightRoute request)
    {
        return await HttpHelper.PostObjAsync<List<ModelOneFlightRoute>>(_client, "/Provider/Flight/GetFlightList", request);
    }

    /// <summary>
    /// 获取航班路线详情
    /// </summary>
    /// <param name="routeKey">航班路线标识</param>
    /// <returns></returns>
    public async Task<DtoRes<ModelOneFlightRoute>> GetFlightDetail(string routeKey)
    {
        // routeKey is appended to the query without encoding, so it must already be in a form a
        // URL can carry.
        return await HttpHelper.GetObjAsync<ModelOneFlightRoute>(_client, "/Provider/Flight/GetFlightDetail?RouteKey=" + routeKey);
    }


    #endregion
}
