using Shares.Dtos.DM;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyveNo.Services
{
    /// <summary>
    /// 更新服务接口
    /// </summary>
    public interface IUpgradeService
    {
        /// <summary>
        /// 检查是否有更新
        /// </summary>
        /// <returns>返回最新版本信息</returns>
        Task<Dictionary<string, DtoAppVersionRes>> CheckUpdatesAsync();

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="action">进度回调</param>
        /// <returns></returns>
        Task DownloadFileAsync(string url,Action<long, long> action);

        /// <summary>
        /// 安装新版本apk
        /// </summary>
        void InstallNewVersion();
    }
}
