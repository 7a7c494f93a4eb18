/*
 * Fills in a passenger row's identity details from the passenger's saved credentials when the
 * component starts, then re-renders whenever the shared flight state changes. Blazor runs
 * OnInitialized before OnInitializedAsync, so the change subscription is in place before the
 * credential lookup awaits. The lookup picks one credential, copies its fields onto the passenger
 * parameter object and calls passenger.Valid(). Dispose removes the handler that OnInitialized
 * added.
 */
using ClientApi.Config;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Shares;
using Shares.Enums;
using System.Linq;

namespace SyveNo.Components.Pages.Flight.Com
{
    [Authorize]
    public partial class ComPassengerRow : ComponentBase, IDisposable
    {
        /// <summary>
        /// Shared flight state. Its OnChange event is wired to StateHasChanged, so any change
        /// re-renders this row.
        /// </summary>
        [Inject] FlightStateContainer flightState { get; set; }
        [Inject] NavigationManager _navManager { get; set; } = default!;
        [Inject] UserService _userSvc { get; set; } = default!;
        [Inject] UserApi _userApi { get; set; } = default!;
        [Inject] IPopupService _popSvc { get; set; } = default!;

        [Parameter] public int PassengerIndex { get; set; } = 1;
        [Parameter] public int RouteCount { get; set; } = 1;

        [Parameter] public ModelFlightPassenger passenger { get; set; } = new();

        [Parameter] public EventCallback<MouseEventArgs> OnMinusPassenger { get; set; }

        [Parameter] public ComPassenger refComPassenger { get; set; } = new();
        [Parameter] public EventCallback<MouseEventArgs> OnOpenPassengerEdit { get; set; }

        /// <summary>
        /// Leaves the passenger untouched if there is no current user, no passenger UserId, a
        /// failed or empty query, or an empty credential list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var user = await _userSvc.GetUserInfo();
            if (user is null)
                return;

            if (passenger.UserId.HasValue)
            {
                // Looks up the credentials of the passenger's user, queried on behalf of the
                // signed-in user's Id.
                var queryCredentialRes = await _userApi.GetCredentialsList(user.Id, passenger.UserId);
                if (queryCredentialRes.Success && queryCredentialRes.Dto is not null)
                {
                    var items = queryCredentialRes.Dto.List;
                    if (items is not null && items.Count() > 0)
                    {
                        var item = default(Shares.Dtos.Client.DtoUserCredential);
                        // The choice falls through in order: the credential already stored in
                        // CredentialId, then the first 身份证, then the 护照 with the latest
                        // ExpireDate, then whatever comes first. For example, with no stored id,
                        // no 身份证 and two 护照 entries, the one expiring later wins.
                        if (passenger.CredentialId.HasValue)
                            item = items.Where(q => q.Id == passenger.CredentialId).FirstOrDefault();
                        if (item is null)
                            item = items.Where(q => q.IdType == EnumIDType.身份证).FirstOrDefault();
                        if (item is null)
                            item = items.Where(q => q.IdType == EnumIDType.护照)
                                .OrderByDescending(q => q.ExpireDate).FirstOrDefault();
                        if (item is null)
                            item = items.FirstOrDefault();

                        if (item is not null)
                        {
                            passenger.IdType = item.IdType;
                            passenger.IdNO = item.IdNo;
                            passenger.Gender = item.Gender;
                            passenger.Mobile = item.Phone;
                            passenger.IsOutUser = item.IsOutUser;
                            // Identity is replaced as a whole object, not merged with any earlier
                            // values.
                            passenger.Identity = new()
                            {
                                BirthDate = item.BirthDate,
                                ExpireDate = item.ExpireDate,
                                GivenName = item.GivenName,
                                Surname = item.Surname,
                                IssuingCountry = item.IssueCountry,
                                Nationality = item.HolderNationality
                            };
                            // Storing the chosen Id means a later run picks this same credential
                            // first.
                            passenger.CredentialId = item.Id;
                        }
                        // Runs after the copy, so validation sees the loaded credential fields.
                        passenger.Valid();
                    }
                }
            }
        }


        protected override void OnInitialized()
        {
            flightState.OnChange += StateHasChanged;
        }

        public void Dispose()
        {
            // Must mirror the subscription in OnInitialized, or the shared state keeps calling
            // StateHasChanged on a disposed component.
            flightState.OnChange -= StateHasChanged;
        }
    }
}
