/*
 * Authorized component whose code-behind only injects the popup service and holds no state or
 * logic of its own.
 */
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using static Shares.Dtos.DM.DtoFlightRouteRet;
using Shares.Enums;
using Shares.Dtos.Client;
using ClientApi.Config;
using System.Text.Json;

namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public partial class ComRouteRulesBootomSheet : ComponentBase
    {
        [Inject] IPopupService _popSvc { get; set; } = default!;

    }
}
