using MiroNex.Basic;
using Shares.Dtos.DM;

namespace SyveNo.Services
{
    /// <summary>
    /// The update check off Android: the app's own version against the latest the server names.
    /// Downloading and installing a package is Android's (AndroidUpgradeService).
    /// </summary>
    public class UpgradeService : IUpgradeService
    {
        private readonly EnvironmentApi _envApi;

        public UpgradeService(EnvironmentApi envApi)
        {
            _envApi = envApi;
        }

        public async Task<Dictionary<string, DtoAppVersionRes>> CheckUpdatesAsync()
        {
            var versions = new Dictionary<string, DtoAppVersionRes>();
            var latest = await _envApi.GetAppVersion(DeviceInfo.Current.Platform.ToString().ToLowerInvariant());
            versions.Add("CurrentVersion", new DtoAppVersionRes { Version = AppInfo.Current.VersionString });
            versions.Add("LatestVersion", latest.Dto);
            return versions;
        }

        public Task DownloadFileAsync(string url, Action<long, long> action) => throw new PlatformNotSupportedException("不支持软件内更新");

        public void InstallNewVersion() => throw new PlatformNotSupportedException("不支持软件内更新");
    }
}
