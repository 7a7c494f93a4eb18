/*
 * Signs in through the harness and checks the home greeting and the stored token. It also checks
 * the identity the authentication provider announces and that no toast was raised.
 */
using Bunit;
using ClientApi;
using ClientApi.Basic;
using MiroNex.Basic;
using Masa.Blazor;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Claims;
using Shares.Dtos.Client;
using SyveNo.Libraries;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class SignInTests(AppHarness app)
{
    [Fact]
    public async Task A_person_signs_in_and_lands_on_the_home_page_with_their_name()
    {
        using var ctx = app.NewApp();
        var states = new List<Task<AuthenticationState>>();
        // Every announced state is kept, and the last one follows sign-in.
        ctx.Services.GetRequiredService<AuthenticationStateProvider>().AuthenticationStateChanged += states.Add;
        // The cast reaches Toasts and the Changed event.
        var popups = (PopupService)ctx.Services.GetRequiredService<IPopupService>();
        var toasts = new List<string>();
        // Collects the toast texts each time the popup service changes.
        popups.Changed += () => toasts.AddRange(popups.Toasts.Select(t => t.Text));
        var cut = await app.SignIn(ctx);
        cut.WaitForText("Hi 张伟");
        Assert.False(string.IsNullOrEmpty(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)));
        // Signing in names the user and grants no rights of its own.
        var signedIn = (await states.Last()).User;
        Assert.Equal("张伟", signedIn.Identity!.Name);
        // The only claim is the name.
        Assert.Equal([ClaimTypes.Name], signedIn.Claims.Select(c => c.Type));
        // The sign-in page opens without an error.
        Assert.Empty(toasts);
    }
}
