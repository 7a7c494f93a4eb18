using System.Web;
using Microsoft.AspNetCore.Components;

namespace SyveNo.Libraries.Extensions;

public static class NavigationManagerExtensions
{
    /// <summary>
    /// The value of a query-string parameter of the current address, or null when it has none.
    /// </summary>
    public static string? QueryString(this NavigationManager navManager, string key)
    {
        return HttpUtility.ParseQueryString(new Uri(navManager.Uri).Query)[key];
    }
}
