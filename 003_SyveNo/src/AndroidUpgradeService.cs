/*
 * Checks the installed version against the server's Android release, downloads the new package and
 * hands it to the system installer. CheckUpdatesAsync only gathers both versions and leaves the
 * comparison to the caller. DownloadFileAsync and InstallNewVersion share one fixed file path
 * under the app data directory. The download must finish before installing, because the installer
 * opens whatever file that path holds.
 */
using System.Diagnostics;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using MiroNex.Basic;
using SyveNo.Services;
using Microsoft.Maui.Storage;
using Shares.Dtos.DM;

namespace SyveNo;

public class AndroidUpgradeService : IUpgradeService
{
    private readonly HttpClient _client;
    private readonly EnvironmentApi _envApi;

    public AndroidUpgradeService(EnvironmentApi envApi)
    {
        _client = new HttpClient();
        _envApi = envApi;
    }

    /// <summary>
    /// Returns a two-entry dictionary keyed "CurrentVersion" (the installed build's version string)
    /// and "LatestVersion" (the environment API's record for platform "android"), passed through as
    /// received.
    /// </summary>
    public async Task<Dictionary<string, DtoAppVersionRes>> CheckUpdatesAsync()
    {
        var versions = new Dictionary<string, DtoAppVersionRes>();
        string currentVersion = VersionTracking.CurrentVersion;
        var latest = await _envApi.GetAppVersion("android");
        versions.Add("CurrentVersion", new DtoAppVersionRes { Version = currentVersion });
        versions.Add("LatestVersion", latest.Dto);
        return versions;
    }

    public void InstallNewVersion()
    {
        // This path must match the one DownloadFileAsync writes to.
        string apkPath = FileSystem.AppDataDirectory + "/com.example.mobileapp.apk";
        var apkFile = new Java.IO.File(apkPath);
        var intent = new Intent(Intent.ActionView);
        if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
        {
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            var apkUri = FileProvider.GetUriForFile(Android.App.Application.Context, "com.example.mobileapp.fileprovider", apkFile);
            intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
        }
        else
        {
            intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(apkPath)), "application/vnd.android.package-archive");
        }
        // NewTask is required because the activity is started from the application context, not
        // from an activity.
        intent.AddFlags(ActivityFlags.NewTask);
        Android.App.Application.Context.StartActivity(intent);
    }

    /// <summary>
    /// Streams the response in 8 KB chunks into the package file, replacing any earlier copy. It
    /// calls action(bytesSoFar, totalBytes) at most about once a second, and totalBytes is -1 when
    /// the server sends no length. No call is made after the loop, so the last report can fall
    /// short of the total; completion is signalled by the returned task.
    /// </summary>
    public async Task DownloadFileAsync(string url, Action<long, long> action)
    {
        using (var client = new HttpClient())
        {
            try
            {
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                // rather than buffered whole in memory.
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-success status throws here and reaches the catch below.
                    response.EnsureSuccessStatusCode();
                    long totalBytes = response.Content.Headers.ContentLength ?? -1L;
                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[8192];
                        long totalBytesRead = 0L;
                        var stopwatch = Stopwatch.StartNew();
                        long lastTotalBytesRead = 0L;
                        string apkPath = FileSystem.AppDataDirectory + "/com.example.mobileapp.apk";
                        using (var fileStream = new FileStream(apkPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            int bytesRead;
                            while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                Console.WriteLine($"已下载{(int)(totalBytesRead * 100L / totalBytes)}%,{DateTime.Now}");
                                // This is a throttle. For example, with a chunk arriving every 100
                                // ms, the callback fires on about every tenth chunk.
                                if (stopwatch.ElapsedMilliseconds >= 1000L)
                                {
                                    action(totalBytesRead, totalBytes);
                                    lastTotalBytesRead = totalBytesRead;
                                    stopwatch.Restart();
                                }
                            }
                        }
                    }
                }
                Console.WriteLine("Download completed.");
            }
            catch (Exception ex)
            {
                // If the file was already opened, FileMode.Create has left a truncated or partial
                // file at the path.
                Console.WriteLine("Error during download: " + ex.Message);
                // The caller must not install a missing or partial package.
                throw;
            }
        }
    }
}
