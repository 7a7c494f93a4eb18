/*
 * Queries region lookup data (countries, cities, airports and destinations) with one GET per
 * method through HttpHelper.GetObjAsync on the injected HttpClient. Query values are concatenated
 * or interpolated exactly as given; this class has no encoding step, so callers must pass text a
 * URL can carry.
 */
using Commom;
using Shares.Dtos.DM;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiroNex.Basic;

public class RegionApi
{
    /// <summary>
    /// Held for the lifetime of the instance, and every method sends through it.
    /// </summary>
    private readonly HttpClient _client;

    public RegionApi(HttpClient client)
    {
        _client = client;
    }

    /// <summary>
    /// 获取国家列表 可以通过搜索key进行搜索
    /// </summary>
    /// <param name="searchKey">搜索key</param>
    /// <returns></returns>
    public async Task<DtoRes<List<DtoCountry>>> GetCountryList(string searchKey = null)
    {
        // With the default null searchKey, the concatenation yields "searchKey=" with an empty
        // value, so the parameter is still sent.
        return await HttpHelper.GetObjAsync<List<DtoCountry>>(_client, "/Basic/Region/GetCountryList?searchKey=" + searchKey);
    }

    /// <summary>
    /// 获取城市列表
    /// </summary>
    /// <param name="searchKey">搜索关键词</param>
    /// <returns></returns>
    public async Task<DtoRes<List<DtoCity>>> GetCityListAsync(string searchKey)
    {
        return await HttpHelper.GetObjAsync<List<DtoCity>>(_client, "Basic/Region/GetCityList?searchKey=" + searchKey);
    }


    /// <summary>
    /// 获取机场列表
    /// </summary>
    /// <param name="searchKey">搜索关键词</param>
    /// <param name="country">国家代码</param>
    /// <param name="isGetNear">是否获取附近机场</param>
    /// <returns></returns>
    public async Task<DtoRes<List<DtoAirportCity>>> GetAirportListAsync(string searchKey, string country = "CN", bool? isGetNear = false)
    {
        // Interpolating the nullable bool writes "True" or "False", while null writes nothing, so
        // isGetNear null gives "&isGetNear=".
        return await HttpHelper.GetObjAsync<List<DtoAirportCity>>(_client, $"/Basic/Region/GetAirportList?searchKey={searchKey}&country={country}&isGetNear={isGetNear}");
    }


    /// <summary>
    /// 获取可飞行的机场/城市列表
    /// </summary>
    /// <param name="hotOnly">是否只获取热门城市</param>
    /// <returns></returns>
    public async Task<DtoRes<List<DtoDestinationCity>>> GetDestinationAirportCitiesAsync(bool? hotOnly = null)
    {
        // A null hotOnly leaves the query off entirely, while true becomes "?hotOnly=True" because
        // bool.ToString capitalises the value.
        return await HttpHelper.GetObjAsync<List<DtoDestinationCity>>(_client, "/Basic/Region/GetDestinationAirportCities" + (hotOnly == null ? "" : ("?hotOnly=" + hotOnly.ToString())));
    }

    /// <summary>
    /// 获取目的地搜索城市和机场
    /// </summary>
    /// <param name="searchKey">搜索关键词</param>
    /// <returns></returns>
    public async Task<DtoRes<List<DtoDestinationCity>>> GetDestinationCitiesAndAirportsAsync(string searchKey)
    {
        return await HttpHelper.GetObjAsync<List<DtoDestinationCity>>(_client, "/Basic/Region/GetDestinations?searchKey=" + searchKey);
    }
}
