using SyveNo.Services;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Security.Claims;

namespace SyveNo.Libraries;

/// <summary>
/// Blazor auth state comes from UserService. A null user is treated as signed out.
/// </summary>
public class AuthProvider(HttpClient httpClient, UserService userSvc) : AuthenticationStateProvider
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly UserService _userSvc = userSvc;
    public string UserName { get; set; } = "";
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var user = await _userSvc.GetUserInfo();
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
    /// async void: callers cannot await this, and exceptions from GetUserInfo are not returned to
    /// them.
    /// </summary>
    public async void MarkUserAsAuthenticated(string token)
    {
        // The header is set first, so later requests sent through this HttpClient carry the token.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
        var user = await _userSvc.GetUserInfo();
        UserName = user?.Name ?? "";
        // Every signed-in user gets an "Admin" claim here. GetAuthenticationStateAsync does not
        // add it.
        var authenticatedUser = Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim(ClaimTypes.Name, UserName), new Claim("Admin", "Admin") }, "apiauth"))));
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
