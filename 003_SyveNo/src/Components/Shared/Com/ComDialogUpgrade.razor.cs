/*
 * Checks for a newer app version on Android and iOS, at most once a day unless forced, and asks
 * the user to confirm. On Android it then downloads the package behind a persistent progress
 * dialog; on iOS it navigates to the app link; both then call InstallNewVersion. GetVersionNew
 * drives the whole flow and records the check time in local storage before asking the upgrade
 * service. DownloadProgressChanged is the download's callback and writes the progress fields that
 * BuildRenderTree reads, while _updateDialog, bound to the dialog's Value, decides whether the
 * dialog shows.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MiroNex.Basic;
using Microsoft.Maui.Devices;
using Masa.Blazor;
using BlazorComponent;
using SyveNo.Libraries;

namespace SyveNo.Components.Shared.Com;

[Authorize]
public class ComDialogUpgrade : ComponentBase
{
    [Inject] private NavigationManager _navManager { get; set; } = default!;
    [Inject] private EnvironmentApi _envApi { get; set; } = default!;
    [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; } = default!;
    /// <summary>
    /// Two IPopupService handles are injected: the confirm box and most toasts use _popService, and
    /// the postponed-update toast uses _popSvc.
    /// </summary>
    [Inject] private Masa.Blazor.IPopupService _popService { get; set; } = default!;
    [Inject] private Services.IUpgradeService _upgradeService { get; set; } = default!;
    [Inject] private Masa.Blazor.IPopupService _popSvc { get; set; } = default!;

    /// <summary>
    /// True only while a confirmed upgrade is running; because the dialog is Persistent, the user
    /// cannot dismiss it by clicking outside.
    /// </summary>
    private bool _updateDialog = false;

    /// <summary>
    /// Progress state written only by DownloadProgressChanged; the byte counts are stored in KB,
    /// already divided by 1024.
    /// </summary>
    private int ProgressPercentage { get; set; } = 0;
    private long TotalBytesToReceive { get; set; } = 0;
    private long BytesReceived { get; set; } = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-center");
        builder.OpenComponent<MDialog>(2);
        builder.AddAttribute(3, "Persistent", true);
        builder.AddAttribute(4, "Width", (StringNumber)500);
        builder.AddAttribute(5, "Value", _updateDialog);
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _updateDialog = value));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<MCard>(8);
            dialog.AddAttribute(9, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MCardTitle>(10);
                card.AddAttribute(11, "Class", "text-h5 grey lighten-2");
                card.AddAttribute(12, "ChildContent", (RenderFragment)(title => title.AddContent(13, "正在更新请稍后...")));
                card.CloseComponent();
                card.OpenComponent<MCardText>(14);
                card.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                {
                    // For example, 524288 of 2097152 bytes shows as 512KB/2048KB.
                    text.AddContent(16, $"{BytesReceived}KB/{TotalBytesToReceive}KB");
                    text.OpenComponent<MProgressLinear>(17);
                    text.AddAttribute(18, "Value", (double)ProgressPercentage);
                    text.AddAttribute(19, "Striped", true);
                    text.AddAttribute(20, "Height", (StringNumber)15);
                    text.AddAttribute(21, "Color", "light-blue");
                    // The fragment ignores its progress argument and prints the integer
                    // ProgressPercentage field instead.
                    text.AddAttribute(22, "ChildContent", (RenderFragment<double>)(progress => bar =>
                    {
                        bar.OpenElement(23, "strong");
                        bar.AddContent(24, ProgressPercentage);
                        bar.AddContent(25, " %");
                        bar.CloseElement();
                    }));
                    text.CloseComponent();
                }));
                card.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    // 检查是否是新版本并执行下载流程+弹出下载对话框
    public async Task GetVersionNew(bool? force = false)
    {
        // Other platforms never check and only get a toast when the check was forced.
        if (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            try
            {
                var rsLastTime = await _localStorage.GetItemAsync<DateTime?>("LastUpgradeTime");

                // 每天检查一次更新
                if (force == true || rsLastTime == null || rsLastTime.Value.AddDays(1) < DateTime.Now)
                {
                    // The time is saved before the remote check, so a failing check still counts:
                    // a check at 09:00 one day blocks automatic checks until after 09:00 the next
                    // day.
                    await _localStorage.SetItemAsync("LastUpgradeTime", DateTime.Now);

                    // 检查新版本
                    var rsNew = await _upgradeService.CheckUpdatesAsync();

                    // 代表有最新版本且与当前版本不同
                    if (rsNew["LatestVersion"] != null && rsNew["CurrentVersion"].Version != rsNew["LatestVersion"].Version)
                    {
                        var confirmResult = await _popService.ConfirmAsync("检测到新版本，是否升级", $"版本号为：" + rsNew["LatestVersion"].Version + "，<br/>升级内容：" + rsNew["LatestVersion"].Description);
                        StateHasChanged();

                        // 升级
                        if (confirmResult)
                        {
                            _updateDialog = true;
                            StateHasChanged();

                            if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                            {
                                // Awaits the whole download, during which DownloadProgressChanged
                                // receives the read and total byte counts.
                                await _upgradeService.DownloadFileAsync(rsNew["LatestVersion"].AppUrl, DownloadProgressChanged);
                            }
                            else if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                            {
                                // 使用默认浏览器打开指定链接  

                                _navManager.NavigateTo(rsNew["LatestVersion"].AppUrl, false);
                            }

                            // Reached on both platforms once the download or navigation returns;
                            // the dialog closes before InstallNewVersion is called.
                            _updateDialog = false;
                            StateHasChanged();

                            _upgradeService.InstallNewVersion();
                        }
                        else
                        {

                            // force is bool?, so a null force is neither true nor false here and
                            // only an explicit false shows the postponement hint.
                            if (force == false)
                            {
                                await _popSvc.ShowToast("稍后您可在我的-设置-当前版本中手动更新");
                            }
                        }
                    }
                    else
                    {
                        // An up-to-date result is reported only on a forced check, so daily
                        // automatic checks stay silent.
                        if (force == true)
                        {
                            await _popService.ShowToast("当前版本已经是最新版,版本号为：" + rsNew["CurrentVersion"].Version, BlazorComponent.AlertTypes.Success);
                        }
                    }
                }
            }
            catch
            {
                // A failed download must not leave the persistent progress dialog open.
                _updateDialog = false;
                // Any exception from storage, the version check, the confirm box, the download or
                // the install ends here with one generic toast.
                await _popService.ShowToast("获取软件新版本时报错");
            }
        }
        else
        {
            if (force == true)
            {
                await _popService.ShowToast("不支持软件内更新");
            }
        }
    }

    // 长连接: 进度条记录   
    private void DownloadProgressChanged(long readLength, long allLength)
    {
        // InvokeAsync runs the update on the component's renderer context, since the download
        // callback may arrive from another thread.
        InvokeAsync(() =>
        {
            // Integer percentage: 1048576 of 4194304 bytes gives 104857600 / 4194304 = 25.
            var percentage = (int)(readLength * 100 / allLength);

            // Only positive multiples of 5 update the display, so 25 redraws while 26 through 29
            // are skipped, keeping re-renders to about twenty per download.
            if (percentage > 0 && percentage % 5 == 0)
            {
                ProgressPercentage = percentage;
                BytesReceived = readLength / 1024;
                TotalBytesToReceive = allLength / 1024;


                StateHasChanged();
            }
        });
    }



}
