/*
 * Tests of the travel document list and its edit dialog, plus the passport rule in
 * ModelUserCredential's validation. The UI tests sign in, go to /credentials, add, edit or delete
 * through the dialog, and then check both the rendered list and ServerStore.Data.Credentials. Save
 * submits the dialog and treats the active dialog's form disappearing as the sign that the save
 * finished.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Shares.Enums;
using SyveNo.Models;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class CredentialTests(AppHarness app)
{
    /// <summary>Saves the dialog and waits for it to close (its title shows the typed name meanwhile).</summary>
    static void Save(IRenderedComponent<Routes> cut)
    {
        cut.Find(".m-dialog--active form").Submit();
        // The wait fails after 15 seconds if the dialog stays open, for example when validation
        // refuses the input.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".m-dialog--active form")), TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task A_document_is_added_edited_and_deleted_and_the_list_follows()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/me");
        ctx.Go("/credentials");
        // The signed-in user's own document is listed with its name written as surname/given name.
        cut.WaitForText("ZHANG/WEI");
        // A new document is a frequent traveller's (an outside person's): it is listed under 常旅客证件.
        cut.FindAll(".m-tab").Single(t => t.TextContent.Contains("常旅客证件")).Click();
        cut.WaitForText("[外部]");

        cut.Find(".m-app-bar .m-btn--fab").Click();
        cut.WaitForElement("input[placeholder='中文姓']").Change("钱");
        cut.Find("input[placeholder='中文名']").Change("七");
        // A valid ID card number: its 17 weighted digits sum to 190, 190 mod 11 is 3, and check
        // value 3 maps to the final 9.
        cut.Find("input[placeholder='请输入证件号码']").Change("110105199003071239");
        cut.Find("input[placeholder='请输入联系手机']").Change("13800138007");
        Save(cut);
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".m-list-item"), i => i.TextContent.Contains("钱七")), TimeSpan.FromSeconds(15));
        // The stored object is kept so the edit and delete below can be checked against it.
        var saved = app.Store.Data.Credentials.Single(c => c.IdNo == "110105199003071239");
        // The birth date comes from digits 7 to 14 of the number, 19900307.
        Assert.Equal(new DateOnly(1990, 3, 7), saved.BirthDate);

        cut.FindAll(".m-list-item").First(i => i.TextContent.Contains("钱七")).Click();
        cut.WaitForElement(".m-dialog--active input[placeholder='中文名']").Change("小七");
        Save(cut);
        // The same object now has the new given name, so the edit updates the stored credential
        // rather than adding one.
        Assert.Equal("小七", saved.GivenName);
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".m-list-item"), i => i.TextContent.Contains("钱小七")), TimeSpan.FromSeconds(15));

        cut.FindAll(".m-list-item").First(i => i.TextContent.Contains("钱小七")).Click();
        // The orange button in the open dialog is the delete action, and it asks for confirmation
        // first.
        cut.WaitForElement(".m-dialog--active .orange--text").Click();
        cut.WaitForText("您确认要删除该证件信息吗？");
        cut.Find(".m-confirm__ok").Click();
        cut.WaitForAssertion(() => Assert.DoesNotContain(cut.FindAll(".m-list-item"), i => i.TextContent.Contains("钱小七")), TimeSpan.FromSeconds(15));
        Assert.DoesNotContain(saved, app.Store.Data.Credentials);
    }

    [Fact]
    public async Task A_wrong_id_card_number_is_refused_with_the_dialogs_message()
    {
        using var ctx = app.NewApp();
        var cut = await app.SignIn(ctx);
        ctx.Go("/me");
        ctx.Go("/credentials");
        cut.WaitForText("ZHANG/WEI");
        // Opens the user's document whose number ends in 1231.
        cut.FindAll(".m-list-item").First(i => i.TextContent.Contains("1231")).Click();
        // Only the check character changes. The weighted sum is 220, 220 mod 11 is 0, so 1 is
        // correct and 2 is not.
        cut.WaitForElement("input[placeholder='请输入证件号码']").Change("110105198806121232");
        cut.Find(".m-dialog--active form").Submit();
        cut.WaitForText("不是正确的身份证号码");
        // The refused edit leaves the stored number unchanged.
        Assert.Contains(app.Store.Data.Credentials, c => c.IdNo == "110105198806121231");
    }

    [Fact]
    public void A_passport_needs_an_expiry_date()
    {
        // Every field is set except ExpireDate.
        var passport = new ModelUserCredential
        {
            IdType = EnumIDType.护照, Surname = "LI", GivenName = "LEI", IdNO = "E99887766", Phone = "13800138009",
            Gender = EnumGenderType.男, BirthDate = new DateOnly(1992, 3, 4)
        };
        var results = new List<ValidationResult>();
        // Passing true checks all properties, not only the required ones.
        Assert.False(Validator.TryValidateObject(passport, new ValidationContext(passport), results, true));
        // The missing expiry date is the only error.
        Assert.Equal("证件有效期必选", Assert.Single(results).ErrorMessage);
        passport.ExpireDate = new DateOnly(2031, 5, 1);
        // A fresh list is passed so the earlier error is not counted again.
        Assert.True(Validator.TryValidateObject(passport, new ValidationContext(passport), results = [], true));
    }
}
