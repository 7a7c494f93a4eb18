/*
 * Copies the Content parameter to the system clipboard through MAUI, then shows a confirmation
 * toast via the injected popup service; the component requires an authorized user.
 */
using SyveNo.Libraries;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace SyveNo.Components.Shared.Com
{
    [Authorize]
    public partial class ComCopy
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Inject]
        private IPopupService _popSvc { get; set; } = default!;

        [Parameter]
        public string Content { get; set; } = "";

        [Parameter]
        public string Style { get; set; } = "";

        private async Task mCopy()
        {
            // The toast is awaited only after this write finishes, so if setting the clipboard
            // throws, no confirmation appears.
            await Clipboard.Default.SetTextAsync(Content);
            await _popSvc.ShowToast("已复制到黏贴板");
        }
    }
}
