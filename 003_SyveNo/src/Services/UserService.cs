/*
 * Returns the signed-in user's profile, cached in preferences under USER_INFO. The profile is
 * refreshed from the user and client APIs when it is missing, forced, or older than ten minutes. A
 * successful refresh builds ModelUserInfo from both responses and stores it. A failed or throwing
 * refresh returns the cached copy. A user whose IsJob flag is false is logged out instead.
 */
using Blazored.LocalStorage;
using ClientApi;
using ClientApi.Config;
using Commom;
using MiroNex.Basic;
using SyveNo.Libraries;
using SyveNo.Models;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Shares.Dtos.Client;
using Shares.Dtos.DM;

namespace SyveNo.Services
{
    public class UserService
    {
        /// <summary>
        /// The APIs are resolved from the provider on each refresh rather than being injected.
        /// </summary>
        private readonly IServiceProvider _sp;
        private readonly ClientInfo clientInfo;
        private readonly AuthenticationStateProvider _AuthenticationStateProvider;

        public UserService(IServiceProvider sp, ClientInfo clientInfo, AuthenticationStateProvider AuthenticationStateProvider)
        {
            _sp = sp;
            this.clientInfo = clientInfo;
            _AuthenticationStateProvider = AuthenticationStateProvider;
        }

        public async Task<ModelUserInfo?> GetUserInfo(bool? force = false)
        {
            ModelUserInfo? userinfo = PreferencesHelper.GetObj<ModelUserInfo>(PreferencesConst.USER_INFO);
            // For example, a profile stamped 11 minutes ago is refreshed, while one stamped 9
            // minutes ago is returned as is. A null force counts as not forced.
            if (userinfo == null || force == true || (DateTimeOffset.Now - userinfo.Timestamp).TotalMinutes > 10)
            {
                try
                {
                    // If an API type is not registered, GetService yields null, the call on it
                    // throws, and the catch returns the cached profile.
                    UserApi userApi = _sp.GetService<UserApi>()!;
                    EnvironmentApi envApi = _sp.GetService<EnvironmentApi>()!;
                    DtoRes<DtoUser> responseUser = await userApi.GetUser();
                    DtoRes<DtoClientInfo> responseClient = await envApi.GetClientInfoByToken();
                    // If either response fails, the cached value, which may be stale or null, is
                    // returned unchanged. Its old timestamp means the next call tries again.
                    if (responseUser.Success && responseClient.Success)
                    {
                        // Users whose IsJob flag is false are logged out and get null. This
                        // assumes the registered provider is an ExternalAuthStateProvider;
                        // otherwise the cast throws and the catch returns the cached profile.
                        if (responseUser.Dto != null && responseUser.Dto.IsJob == false)
                        {
                            ((ExternalAuthStateProvider)_AuthenticationStateProvider).Logout();
                            return null;
                        }

                        userinfo = new ModelUserInfo();
                        userinfo.IsJob = responseUser.Dto!.IsJob;
                        userinfo.Email = responseUser.Dto.Email;
                        userinfo.Phone = responseUser.Dto.Phone;
                        userinfo.CreateTime = responseUser.Dto.CreateTime;
                        userinfo.Gender = responseUser.Dto.Gender;
                        userinfo.Id = responseUser.Dto.Id;
                        userinfo.Name = responseUser.Dto?.Name ?? "";
                        userinfo.UserName = responseUser.Dto?.UserName ?? "";
                        // The main organization is taken first, then the list's first entry at
                        // 357. With no organizations the value stays null.
                        userinfo.CurrentOrganization = responseUser.Dto?.OrganizationList?.FirstOrDefault(q => q.IsMain);
                        // A new stamp restarts the ten-minute window checked above.
                        userinfo.Timestamp = DateTimeOffset.Now;
                        userinfo.CurrentOrganization ??= responseUser.Dto?.OrganizationList?.FirstOrDefault();
                        userinfo.Client = new ModelClient()
                        {
                            Id = responseClient.Dto!.Id,
                            Code = responseClient.Dto.Code,
                            Name = responseClient.Dto.Name,
                        };
                        userinfo.UserControl = responseUser.Dto!.UserControl;
                        userinfo.OrganizationList = responseUser.Dto.OrganizationList;
                        // Saving the profile lets calls within the next ten minutes skip both API
                        // requests.
                        PreferencesHelper.SetObj(PreferencesConst.USER_INFO, userinfo);
                    }
                }
                catch
                {
                    // A refresh that throws keeps the cached profile, as a failed response does.
                    return PreferencesHelper.GetObj<ModelUserInfo>(PreferencesConst.USER_INFO);
                }
            }
            return userinfo;
        }
    }
}
