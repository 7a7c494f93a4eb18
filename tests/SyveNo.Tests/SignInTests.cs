using Bunit;
using ClientApi;
using ClientApi.Basic;
using MiroNex.Basic;
using Microsoft.Extensions.DependencyInjection;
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
        var cut = await app.SignIn(ctx);
        cut.WaitForText("Hi 张伟");
        Assert.False(string.IsNullOrEmpty(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)));
    }
}
