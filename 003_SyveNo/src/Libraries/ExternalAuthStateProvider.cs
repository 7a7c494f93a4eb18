using SyveNo.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http.Headers;
using System.Security.Claims;

namespace SyveNo.Libraries;

/// <summary>
/// Blazor auth state comes from UserService. A null user is treated as signed out. UserService is
/// resolved when first needed, since it takes this provider itself.
/// </summary>
public class ExternalAuthStateProvider(HttpClient httpClient, IServiceProvider sp) : AuthenticationStateProvider
{
    private readonly HttpClient _httpClient = httpClient;
    private UserService _userSvc => sp.GetRequiredService<UserService>();
    public string UserName { get; set; } = "";
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        // Nobody is asked for before a sign-in: the user's API is made for the company chosen there.
        var user = string.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)) ? null : await _userSvc.GetUserInfo();
        if (user is null)
        {
            // Clears the bearer header and raises the signed-out notification before returning the
            // anonymous state.
            MarkUserAsLoggedOut();
            return new AuthenticationState(new ClaimsPrincipal());
        }
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim(ClaimTypes.Name, user.Name ?? "") }, "apiauth")));
    }
    /// <summary>
    /// Signs in with the token stored at sign-in.
    /// </summary>
    public Task LogInAsync() => MarkUserAsAuthenticated(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN) ?? "");

    /// <summary>
    /// Forgets the token and the user, and returns to the sign-in page.
    /// </summary>
    public void Logout()
    {
        PreferencesHelper.SetObj<string?>(PreferencesConst.TOKEN, null);
        PreferencesHelper.SetObj<ModelUserInfo?>(PreferencesConst.USER_INFO, null);
        MarkUserAsLoggedOut();
        sp.GetRequiredService<NavigationManager>().NavigateTo("/login", false, false);
    }

    public async Task MarkUserAsAuthenticated(string token)
    {
        // The header is set first, so later requests sent through this HttpClient carry the token.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
        var user = await _userSvc.GetUserInfo();
        // A null user (signed out by UserService, e.g. no longer employed) is not signed in.
        if (user is null)
        {
            MarkUserAsLoggedOut();
            return;
        }
        UserName = user?.Name ?? "";
        // The signed-in user carries only their name, as GetAuthenticationStateAsync gives it.
        var authenticatedUser = Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim(ClaimTypes.Name, UserName) }, "apiauth"))));
        NotifyAuthenticationStateChanged(authenticatedUser);
    }

    public void MarkUserAsLoggedOut()
    {
        // Removing the header means later requests on this HttpClient go out without a token.
        _httpClient.DefaultRequestHeaders.Authorization = null;
        UserName = "";
        var anonymousUser = Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity())));
        NotifyAuthenticationStateChanged(anonymousUser);
    }
}
