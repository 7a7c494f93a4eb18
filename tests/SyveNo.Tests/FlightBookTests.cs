/*
 * Books flights end to end through the rendered search, list and booking pages with FlightSteps,
 * and checks the stored order that Book reads from the shared store once the details page shows.
 * Two tests change the store's credentials for a traveller and restore them in finally, so later
 * tests in the collection see the seed data. Another calls the sign and order API clients directly
 * to show a booking needs a signature of the unchanged request and a fare the server offers. The
 * last runs the passenger and document validation attributes on models without any page.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Models;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class FlightBookTests(AppHarness app)
{
    [Fact]
    public async Task Two_travellers_book_a_round_trip_and_the_order_details_show_legs_names_and_total()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        FlightSteps.ClickText(cut, ".m-tab", "往返");
        FlightSteps.AddTraveller(cut, "李娜");
        FlightSteps.Search(cut);
        cut.WaitForText("MU5105");
        FlightSteps.ChooseFare(cut, "MU5105", "M");
        cut.WaitForText("CA1831");
        FlightSteps.ChooseFare(cut, "CA1831", "M");
        cut.WaitForText("填写订单");

        // One selected fare per leg, taken from the state the list pages fill.
        var fares = FlightSteps.State(ctx).SearchRss!.Select(rs => rs.SelectedRouteAndFare!.SelectedFare!).ToList();
        // Each traveller pays per leg the fare's TotalAmount, its CN and YQ taxes and its
        // ServiceFee; other tax codes are left out. With legs of 800 + 50 + 0 + 20 = 870 and 900 +
        // 50 + 0 + 20 = 970, two travellers pay 2 × 1840 = 3680.
        var total = 2 * fares.Sum(f => f.TotalAmount + f.TotalTaxes.Where(t => t.Code is "CN" or "YQ").Sum(t => t.Amount) + f.ServiceFee);
        // The footer shows the total rounded to whole units with a space after the sign; the
        // details page at the end shows it without the space.
        cut.WaitForAssertion(() => Assert.Contains($"￥ {Math.Round(total, 0)}", cut.Find("footer").TextContent));
        FlightSteps.Agree(cut);
        var order = Book(ctx, cut);

        Assert.Equal(total, order.TotalAmount);
        // Sorting by departure puts the outbound flight before the return one.
        Assert.Equal(["MU5105", "CA1831"], order.FlightTrips.OrderBy(t => t.DepartureTime).Select(t => t.FlightNumber));
        Assert.Equal(["张伟", "李娜"], order.Passengers.Select(p => p.Name));
        // Two travellers on two legs give four tickets.
        Assert.Equal(4, order.FlightTickets.Count);
        cut.WaitForText("CA1831");
        cut.WaitForText("李娜");
        cut.WaitForText($"￥{Math.Round(total, 0)}");
    }

    [Fact]
    public async Task A_traveller_without_a_document_and_a_fare_over_policy_without_a_reason_are_stopped_until_filled_in()
    {
        var lina = app.Store.UserByName("lina")!;
        // ToList takes a copy before removal, so finally can put the same credentials back.
        var documents = app.Store.Data.Credentials.Where(c => c.Key == lina.Id).ToList();
        app.Store.Data.Credentials.RemoveAll(documents.Contains);
        try
        {
            using var ctx = app.NewApp();
            var cut = await FlightSteps.OpenSearch(app, ctx);
            FlightSteps.AddTraveller(cut, "李娜");
            FlightSteps.Search(cut);
            FlightSteps.ChooseFare(cut, "CA1858", "Y");
            FlightSteps.ButtonOf(cut, "继续预订").Click();
            // With no document the traveller is marked incomplete on the booking page.
            cut.WaitForText("待完善信息");
            FlightSteps.Agree(cut);
            FlightSteps.ButtonOf(cut, "提交订单").Click();
            // Submitting is refused until the traveller's document is filled in.
            cut.WaitForText("请先完善乘机人信息");

            FlightSteps.ClickText(cut, ".onePassenger .content", "李娜");
            cut.WaitForElement("input[placeholder='请输入证件号码']").Change("310115199203042344");
            // The editor's form lies inside the page's form, so it is found in its own component.
            cut.FindComponents<Microsoft.AspNetCore.Components.Forms.EditForm>().Single(f => f.Instance.Model is ModelPassengerEdit).Find("form").Submit();
            cut.WaitForAssertion(() => Assert.DoesNotContain("待完善信息", cut.Markup));
            // Saving the editor stores the new credential in the store, not only on the page.
            Assert.Contains(app.Store.Data.Credentials, c => c.Key == lina.Id && c.IdNo == "310115199203042344");

            FlightSteps.ButtonOf(cut, "提交订单").Click();
            // Fare Y on CA1858 is over policy, so submitting now asks for the reason.
            cut.WaitForText("超标原因必填");
            FlightSteps.ClickText(cut, "div", "请选择超标原因");
            // Limiting to the active bottom sheet picks the option of the sheet just opened.
            FlightSteps.ClickText(cut, ".m-bottom-sheet--active .SFormBottomSelectOption", "其他");
            cut.WaitForElement("input[placeholder='预订超标产品的原因']").Change("客户临时改约");
            var order = Book(ctx, cut);
            // The reason reaches every travel record of the order.
            Assert.All(order.Travels, t => Assert.Equal("客户临时改约", t.Extended!.ViolationReason));
        }
        finally
        {
            // Removes all the traveller's credentials, including the one the test saved, before
            // restoring the copied originals.
            app.Store.Data.Credentials.RemoveAll(c => c.Key == lina.Id);
            app.Store.Data.Credentials.AddRange(documents);
        }
    }

    [Fact]
    public async Task A_traveller_removed_and_added_again_on_the_booking_page_gets_the_travel_policy_back()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        FlightSteps.Search(cut);
        FlightSteps.ChooseFare(cut, "CA1858", "Y");
        FlightSteps.ButtonOf(cut, "继续预订").Click();
        cut.WaitForText("填写订单");
        // Removes the only traveller from the booking page.
        cut.Find("i.minus").Click();
        cut.FindAll(".m-card__title button").Single(b => b.QuerySelector(".mdi-account-multiple-plus") != null).Click();
        // The traveller is picked again by document number in the active dialog.
        FlightSteps.ClickText(cut, ".m-dialog--active .oneUser .content", "110105198806121231");
        FlightSteps.ButtonOf(cut, "确定").Click();
        // Re-adding fetches the traveller's policy again; the wait lasts until FlightStandards is
        // filled in.
        cut.WaitForAssertion(() => Assert.NotEmpty(Assert.Single(FlightSteps.State(ctx).SearchRq.Passengers).FlightStandards), TimeSpan.FromSeconds(10));
        FlightSteps.Agree(cut);
        FlightSteps.ButtonOf(cut, "提交订单").Click();
        // With the policy back, the over-policy fare again needs a reason before submitting.
        cut.WaitForText("超标原因必填");
    }

    [Fact]
    public async Task A_traveller_switched_to_a_document_type_they_lack_is_offered_no_documents_of_another_type()
    {
        var me = app.Store.UserByName("zhangwei")!;
        var passport = app.Store.Data.Credentials.Single(c => c.Key == me.Id && c.IdType == EnumIDType.护照);
        var idNo = passport.IdNo;
        (passport.IdType, passport.IdNo) = (EnumIDType.身份证, "110105198806121252");
        try
        {
            using var ctx = app.NewApp();
            var cut = await FlightSteps.OpenSearch(app, ctx);
            FlightSteps.Search(cut);
            FlightSteps.ChooseFare(cut, "CA1858", "M");
            cut.WaitForText("填写订单");
            cut.Find(".onePassenger .content").Click();
            cut.WaitForText("证件选择");
            FlightSteps.ClickText(cut, ".m-dialog--active .touchBox", "身份证");
            FlightSteps.ClickText(cut, ".SFormBottomSelectOption", "护照");
            // Choosing the passport type closes the document chooser instead of offering the ID
            // card under that type.
            cut.WaitForAssertion(() => Assert.DoesNotContain("证件选择", cut.Markup));
        }
        finally
        {
            (passport.IdType, passport.IdNo) = (EnumIDType.护照, idNo);
        }
    }

    [Fact]
    public async Task An_outside_traveller_is_chosen_in_the_picker_and_booked_on_a_private_trip()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        // The toggle switches the search to a private trip, where an outside traveller can be
        // added.
        cut.Find("i.mdi-toggle-switch").Click();
        FlightSteps.AddTraveller(cut, "陈刚", "常旅客");
        FlightSteps.Search(cut);
        FlightSteps.ChooseFare(cut, "CA1858", "Y");
        cut.WaitForText("填写订单");
        FlightSteps.Agree(cut);
        var order = Book(ctx, cut);
        // The outside traveller is booked after the signed-in traveller.
        Assert.Equal(["张伟", "陈刚"], order.Passengers.Select(p => p.Name));
    }

    [Fact]
    public async Task The_server_books_only_with_the_sign_of_the_unchanged_request_and_only_a_fare_it_offers()
    {
        using var ctx = app.NewApp();
        await app.SignIn(ctx);
        var (signs, orders) = (ctx.Services.GetRequiredService<ClientApi.Order.SignApi>(), ctx.Services.GetRequiredService<MiroNex.Order.OrderApi>());
        // The first route from SHA to PEK two days ahead.
        var route = app.Store.SearchFlights("SHA", "PEK", app.Store.Today.AddDays(2))[0];
        var request = new DtoBookOrderRequest
        {
            Passengers = [new() { Rph = 1, Nickname = "张伟", IDNumber = "110105198806121231" }],
            Fares = [new() { RouteKey = route.Key, FareBasisCode = "Q", PassengerRphs = [1] }]
        };
        // Signs the request as it stands, with fare Q.
        var sign = (await signs.BookOrderSign(request)).Dto;

        // The signature matches, but fare Q is not offered on this route, so the booking is
        // refused with the fare message.
        Assert.Equal("所选航班舱位已不可预订，请重新查询", (await orders.BookOrder(request, sign)).Message);
        request.Fares[0].FareBasisCode = "M";
        // Changing the fare after signing makes the old signature fail.
        Assert.Equal("预订签名无效或预订信息已被修改，请重新提交", (await orders.BookOrder(request, sign)).Message);
        // An empty signature is refused too.
        Assert.False((await orders.BookOrder(request, "")).Success);
        // A signature of the request as changed, with fare M, books the order.
        var booked = await orders.BookOrder(request, (await signs.BookOrderSign(request)).Dto);
        Assert.True(booked.Success, booked.Message);
        Assert.Contains(app.Store.Orders, o => o.Id == booked.Dto!.OrderId);
    }

    [Fact]
    public void A_passenger_and_a_document_are_refused_with_the_first_broken_rule()
    {
        // Builds a valid model, applies one change and returns the first error the attribute
        // reports, or null if none.
        string? PassengerError(Action<ModelPassengerEdit> change)
        {
            var model = new ModelPassengerEdit { EmployeeName = "张伟", Surname = "张", GivenName = "伟", IdType = EnumIDType.身份证, IdNO = "110105198806121231", Gender = EnumGenderType.男 };
            change(model);
            return new SyveNo.Libraries.PassengerEditValidationAttribute().GetValidationResult(model, new ValidationContext(model))?.ErrorMessage;
        }
        Assert.Null(PassengerError(_ => { }));
        // The names on the document must match the employee's name.
        Assert.Equal("证件姓名和员工姓名不匹配", PassengerError(m => m.GivenName = "卫"));
        // Changing only the last character makes the number fail the ID-card check.
        Assert.Equal("不是正确的身份证号码", PassengerError(m => m.IdNO = "110105198806121230"));
        // A passport needs an expiry date, which the ID card does not.
        Assert.Equal("证件有效期必选", PassengerError(m => (m.IdType, m.IdNO) = (EnumIDType.护照, "E12345678")));
        Assert.Null(PassengerError(m => (m.IdType, m.IdNO, m.ExpireDate) = (EnumIDType.护照, "E12345678", app.Store.Today.AddYears(1))));
        // An unknown gender is refused.
        Assert.Equal("性别必选", PassengerError(m => m.Gender = EnumGenderType.未知));

        string? DocumentError(Action<ModelUserCredential> change)
        {
            var model = new ModelUserCredential { Surname = "张", GivenName = "伟", IdType = EnumIDType.身份证, IdNO = "110105198806121231", Gender = EnumGenderType.男 };
            change(model);
            return new SyveNo.Libraries.CredentialValidationAttribute().GetValidationResult(model, new ValidationContext(model))?.ErrorMessage;
        }
        Assert.Null(DocumentError(_ => { }));
        // A whitespace-only number counts as missing.
        Assert.Equal("证件号码必填", DocumentError(m => m.IdNO = " "));
        // A passport number of four characters fails the length rule even with an expiry date.
        Assert.Equal("证件为5-18位字符", DocumentError(m => (m.IdType, m.IdNO, m.ExpireDate) = (EnumIDType.护照, "E123", app.Store.Today.AddYears(1))));
        Assert.Equal("证件有效期必选", DocumentError(m => (m.IdType, m.IdNO) = (EnumIDType.护照, "E12345678")));
    }

    /// <summary>Submits, confirms and waits for the order details page; returns the stored order.</summary>
    DtoClientOrderDetail Book(BunitContext ctx, IRenderedComponent<Routes> cut)
    {
        FlightSteps.ButtonOf(cut, "提交订单").Click();
        cut.WaitForText("预订前请确认信息");
        FlightSteps.ButtonOf(cut, "确认").Click();
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // Booking runs through the server and navigation, so the wait is longer than elsewhere.
        cut.WaitForAssertion(() => Assert.Contains("/order-flight-details/", nav.Uri), TimeSpan.FromSeconds(15));
        // The order id is the last segment of the details page's URL.
        var id = Guid.Parse(new Uri(nav.Uri).Segments.Last());
        cut.WaitForText("订单号");
        // Gate is taken because the app's requests can change the store's orders on other threads.
        lock (app.Store.Gate)
            return app.Store.Orders.Single(o => o.Id == id);
    }
}
