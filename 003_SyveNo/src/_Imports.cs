// Global using directives

global using System.Net.Http.Json;
global using Microsoft.AspNetCore.Components.Forms;
global using Masa.Blazor;
global using Masa.Blazor.Presets;

global using Microsoft.JSInterop;
global using SyveNo.Libraries;
global using System.Web;
global using SyveNo.Models;
global using Microsoft.Maui.Controls.PlatformConfiguration;
global using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
global using Microsoft.Maui.Networking;
global using Microsoft.Maui.ApplicationModel;
global using SyveNo.Services;
global using Microsoft.AspNetCore.Components;
global using SyveNo.Data;
global using Microsoft.Maui.Devices;
global using Blazored.LocalStorage;
global using System.Reflection;
global using System.Collections.Specialized;
global using System.Globalization;
global using Microsoft.Maui.Graphics;
global using SyveNo.State;
global using SyveNo.Components.Layout;
global using Microsoft.AspNetCore.Components.Rendering;
global using System.Text.RegularExpressions;
global using System.Text.Json;
global using Microsoft.JSInterop.Implementation;
global using SyveNo.Libraries.JsInterops;
global using System.Text;

using Microsoft.AspNetCore.Authorization;

namespace SyveNo;

/// <summary>
/// A plain component with no route attribute. The Authorize attribute is read by AuthorizeRouteView
/// only for components reached through routing.
/// </summary>
[Authorize]
public class _Imports : ComponentBase
{
    /// <summary>
    /// Set by the dependency injection container when an instance is created. The default!
    /// initializer only silences nullable warnings until injection runs.
    /// </summary>
    [Inject] private IPopupService _popSvc { get; set; } = default!;
}
