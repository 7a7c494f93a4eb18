// Stand-in for Masa.Blazor (the UI library, not served here): the popup service's static helpers.
using BlazorComponent;

namespace Masa.Blazor.Popup;

public static class IPopupServiceExt
{
    /// <summary>Shows a toast (the same as <see cref="IPopupService.ShowToast"/>).</summary>
    public static Task ShowToast(this IPopupService service, string message, AlertTypes type) => service.ShowToast(message, type);
}
