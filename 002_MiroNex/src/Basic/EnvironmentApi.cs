/*
 * Reads environment data from the server over the HttpClient passed in: client info for the
 * current token, app version for an operating system, and configuration for a domain name and
 * client code. Each method makes a single GET through HttpHelper.GetObjAsync, so the client's base
 * address and headers decide where the calls go and what they carry.
 */
using Commom;
using Shares.Dtos.DM;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiroNex.Basic
{
    public class EnvironmentApi
    {
        HttpClient _client;
        public EnvironmentApi(HttpClient client)
        {
            _client = client;
        }


        /// <summary>
        /// 从当前令牌中提取客户端信息
        /// </summary>
        /// <returns>客户端信息</returns>
        public async Task<DtoRes<DtoClientInfo>> GetClientInfoByToken()
        {
            return await HttpHelper.GetObjAsync<DtoClientInfo>(_client, "/Basic/Environment/GetClientInfoByToken");
        }


        /// <summary>
        /// 获取应用版本信息
        /// </summary>
        /// <param name="os">操作系统类型</param>
        /// <returns>应用版本信息响应对象</returns>
        public async Task<DtoRes<DtoAppVersionRes>> GetAppVersion(string os)
        {
            // The os value is concatenated into the query as given, so a null os produces "?os="
            // with nothing after it.
            return await HttpHelper.GetObjAsync<DtoAppVersionRes>(_client, "/Basic/Environment/GetAppVersion?os=" + os);
        }

        /// <summary>
        /// 获取配置，配置在域名下
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="clientCode"></param>
        /// <returns></returns>
        public async Task<DtoRes<DtoGetEnvironmentRes>> GetEnvironment(string domainName, string clientCode)
        {
            return await HttpHelper.GetObjAsync<DtoGetEnvironmentRes>(_client, "/Basic/Environment/GetEnvironment?domainName=" + domainName + "&clientCode=" + clientCode);
        }
    }
}
