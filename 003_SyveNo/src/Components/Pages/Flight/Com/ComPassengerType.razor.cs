using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Shares.Enums;

using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;
using System;
using Microsoft.JSInterop;
using Masa.Blazor.Presets;
using SyveNo.State;
using Shares.Dtos.Client;
using ClientApi.Config;
using SyveNo.Services;
using Shares.Dtos.DM.Extend;
using Shares.Dtos.DM;
using Commom;

namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public partial class ComPassengerType : ComponentBase
    {
        /// <summary>
        /// Injected, but nothing in this component uses it.
        /// </summary>
        [Inject] IPopupService _popSvc { get; set; } = default!;

        /// <summary>
        /// Defaults to 成人, which the markup draws in the primary colour; every other type is drawn
        /// as a warning.
        /// </summary>
        [Parameter] public EnumPassengerType Type { get; set; }=  EnumPassengerType.成人;

        [Parameter] public string Class { get; set; } = "";
    }
}
