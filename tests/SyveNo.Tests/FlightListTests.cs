/*
 * Checks the flight list page and the travel-policy helper. The UI tests compare flight numbers
 * read from the page by Listed with the store's SearchFlights for the same day and cities. They
 * change the results kept in FlightStateContainer to bring about a transfer route, a route with no
 * cabins and results older than five minutes. The policy test runs FlightStandardHelper on the
 * store's fares against two organizations' standards looked up by Standard.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Shares.Dtos.DM;
using Shares.Enums;
using SyveNo.Components.Pages.Flight.Helper;
using SyveNo.Models;
using SyveNo.State;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class FlightListTests(AppHarness app)
{
    [Fact]
    public async Task The_list_shows_the_days_flights_sorts_filters_moves_a_day_and_an_over_policy_fare_asks_before_booking()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        FlightSteps.Search(cut);
        cut.WaitForText("MU5105");
        // Search on the search page queries SHA to PEK for tomorrow, so the store returns the same
        // routes for this day.
        var day = app.Store.Today.AddDays(1);
        var routes = app.Store.SearchFlights("SHA", "PEK", day);
        // The list's first order is by departure time.
        Assert.Equal(routes.OrderBy(r => r.DepartureTime).Select(r => r.Flights[0].FlightNumber), Listed(cut));

        FlightSteps.ClickText(cut, "button", "价格排序");
        Assert.Equal(routes.OrderBy(r => r.Amount).Select(r => r.Flights[0].FlightNumber), Listed(cut));
        FlightSteps.ClickText(cut, "button", "时间排序");
        Assert.Equal(routes.OrderBy(r => r.DepartureTime).Select(r => r.Flights[0].FlightNumber), Listed(cut));
        // A transfer route sorts after the direct ones, under the divider that says so.
        var transfer = FlightSteps.State(ctx).SearchRss![0].Rets![0];
        (transfer.IsDirectly, transfer.Flights) = (false, [transfer.Flights[0], transfer.Flights[0]]);
        FlightSteps.ClickText(cut, "button", "价格排序");
        cut.WaitForText("直飞方案较少");
        // After sorting by price the transfer route is last, whatever its price.
        Assert.Equal(transfer.Flights[0].FlightNumber, Listed(cut).Last());
        (transfer.IsDirectly, transfer.Flights) = (true, [transfer.Flights[0]]);
        FlightSteps.ClickText(cut, "button", "时间排序");

        var airline = routes[0].Flights[0];
        FlightSteps.ClickText(cut, "button", "条件筛选");
        FlightSteps.ClickText(cut, ".OneCheckButton", airline.AirlineName);
        FlightSteps.ButtonOf(cut, "确认").Click();
        // Filtering by the first route's airline leaves only that flight on this day.
        cut.WaitForAssertion(() => Assert.Equal([airline.FlightNumber], Listed(cut)));

        FlightSteps.ClickText(cut, "button", "后一天");
        // Moving a day changes the leg's date in the state after a new query.
        cut.WaitForAssertion(() => Assert.Equal(day.AddDays(1), FlightSteps.State(ctx).SearchRss![0].DepartureDate));
        var next = app.Store.SearchFlights("SHA", "PEK", day.AddDays(1)).Single(r => r.Flights[0].FlightNumber == airline.FlightNumber);
        // The price shown is the next day's fare, rounded to whole units.
        cut.WaitForText($"{Math.Round(next.Amount, 0)}");
        // Closing the date dialog without choosing keeps the day shown.
        cut.Find("div[style*='min-width:140px']").Click();
        FlightSteps.ButtonOf(cut, "关闭").Click();
        Assert.Equal(day.AddDays(1), FlightSteps.State(ctx).SearchRss![0].DepartureDate);

        // A flight whose cabins can no longer be had is not offered with the cabins loaded before.
        var shown = FlightSteps.State(ctx).SearchRss![0].Rets!.Single(r => r.Flights[0].FlightNumber == airline.FlightNumber);
        FlightSteps.ClickText(cut, ".oneRoute", airline.FlightNumber);
        cut.WaitForText("舱位选择");
        // Waiting for cabins makes sure they were loaded for the real key before it is changed.
        cut.WaitForElement(".oneCabin", TimeSpan.FromSeconds(10));
        var key = shown.Key;
        shown.Key = "no-such-route";
        FlightSteps.ClickText(cut, ".oneRoute", airline.FlightNumber);
        // With a key the store does not know, the cabins loaded before are not shown again.
        cut.WaitForText("未获取到舱位数据，请重新查询和选择航班");
        shown.Key = key;

        FlightSteps.ChooseFare(cut, airline.FlightNumber, "Y");
        cut.WaitForText("超标可预订提醒");
        // The over-policy reminder holds the app on the list until it is accepted.
        Assert.DoesNotContain("/flight-book/", ctx.Services.GetRequiredService<NavigationManager>().Uri);
        FlightSteps.ButtonOf(cut, "继续预订").Click();
        cut.WaitForAssertion(() => Assert.Contains("/flight-book/", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        // The fare kept for booking is the over-policy cabin just accepted.
        Assert.Equal("Y", FlightSteps.State(ctx).SearchRss![0].SelectedRouteAndFare!.SelectedFare!.CabinCode);
    }

    [Fact]
    public async Task Coming_back_from_booking_to_the_list_reuses_results_younger_than_five_minutes_and_queries_again_after()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        FlightSteps.Search(cut);
        cut.WaitForText("MU5105");
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        var list = nav.Uri;
        // The booking page's URL is the list's with the path changed and its last two characters
        // dropped.
        var book = list.Replace("/flight-list/", "/flight-book/")[..^2];
        var leg = FlightSteps.State(ctx).SearchRss![0];
        // Removing MU5105 from the kept results shows whether the page queries again; a new query
        // brings it back.
        leg.Rets!.RemoveAll(r => r.Flights[0].FlightNumber == "MU5105");

        ctx.Go(book);
        cut.WaitForText("填写订单");
        ctx.Go(list);
        cut.WaitForText("CA1858");
        // Results under five minutes old are reused, so MU5105 stays missing.
        Assert.DoesNotContain("MU5105", cut.Markup);

        // Ageing the results past five minutes makes the list query again on return.
        leg.TimeStamp = DateTime.Now.AddMinutes(-6);
        ctx.Go(book);
        cut.WaitForText("填写订单");
        ctx.Go(list);
        cut.WaitForText("距上次查询已过5分钟，系统为您重新查询航班");
        cut.WaitForText("MU5105");
    }

    [Fact]
    public void The_travel_policy_marks_fares_by_discount_cabin_class_banned_cities_and_booking_ahead()
    {
        var today = app.Store.Today;
        // The two travellers' standards, from two organizations, so each gets different rules.
        var (zhang, lina) = (Standard("0000000000a1"), Standard("0000000000a2"));
        var state = new FlightStateContainer();
        state.SearchRq.Passengers.Add(new ModelFlightPassenger { Rph = 1, EmployeeName = "张伟", FlightStandards = zhang });
        state.SearchRq.Passengers.Add(new ModelFlightPassenger { Rph = 2, EmployeeName = "李娜", FlightStandards = lina });

        var route = app.Store.SearchFlights("SHA", "PEK", today.AddDays(1)).Single(r => r.Flights[0].FlightNumber == "MU5105");
        foreach (var fare in route.Fares)
            FlightStandardHelper.mCabinStandard(true, state, route, fare, 0, 0);
        var titles = route.Fares.ToDictionary(f => f.CabinCode, f => f.OverStandards.Select(o => (o.PassengerRph, o.OverStandardTitle, o.Method)).ToList());
        // Fare Y breaks the first traveller's discount rule and the second's rule for booking
        // fewer than three days ahead, both only as reminders.
        Assert.Equal([(1, "张伟违反了普通经济舱只能预订8.5折及以下的标准", EnumControlMethod.仅提醒), (2, "李娜违反了未提前3天预订必须预订9折以下舱位的标准", EnumControlMethod.仅提醒)], titles["Y"]);
        Assert.Empty(titles["B"]);
        Assert.Empty(titles["M"]);
        // Cabin C breaks the cabin-class rule for both travellers and the booking-ahead rule for
        // the second.
        Assert.Equal([(1, "张伟违反了舱位等级限制的标准", EnumControlMethod.仅提醒), (2, "李娜违反了舱位等级限制的标准", EnumControlMethod.仅提醒), (2, "李娜违反了未提前3天预订必须预订9折以下舱位的标准", EnumControlMethod.仅提醒)], titles["C"]);

        var sanya = app.Store.SearchFlights("SYX", "PEK", today.AddDays(10)).First();
        var cheapest = sanya.Fares.OrderBy(f => f.TotalAmount).First();
        FlightStandardHelper.mCabinStandard(true, state, sanya, cheapest, 0, 0);
        // The cheapest fare of this route is still refused outright for the first traveller,
        // because the rule bans the whole destination.
        Assert.Equal([(1, "张伟违反了三亚-全部航程不允许预订机票的标准", EnumControlMethod.不允许预订)], cheapest.OverStandards.Select(o => (o.PassengerRph, o.OverStandardTitle, o.Method)));

        // Without a route there is no departure to book ahead of.
        var noRoute = new DtoFlightRouteRet.DtoFlightRouteFare { MaxDiscount = 10 };
        // A null route leaves no departure to measure the booking-ahead rule against.
        FlightStandardHelper.mCabinStandardSubFun(true, 2, "李娜", lina, null!, noRoute, 0, 0);
        Assert.DoesNotContain(noRoute.OverStandards, o => o.OverStandardTitle.Contains("提前"));

        // The chosen fare is checked per traveller and leg; checking again replaces the items.
        state.SearchRss = [new FlightSearchRsModel { SelectedRouteAndFare = new SelectedRouteAndFare { SelectedRoute = route, SelectedFare = route.Fares.Single(f => f.CabinCode == "Y") } }];
        FlightStandardHelper.mPassengerStandard(state);
        // Running the check twice still gives one item per traveller, since the second run
        // replaces the first run's items.
        FlightStandardHelper.mPassengerStandard(state);
        Assert.Equal([1, 1], state.SearchRq.Passengers.Select(p => p.OverStandards.Count));
        // Items are tagged with leg index 1 for the first leg and with that leg's route key.
        Assert.All(state.SearchRq.Passengers.SelectMany(p => p.OverStandards), o => Assert.Equal((1, route.Key), (o.FareRouteIndex, o.FareRouteKey)));
    }

    /// <summary>
    /// Finds the standards of the organization whose id ends in the given twelve characters.
    /// </summary>
    List<Shares.Dtos.Client.DtoDomesticFlightStandardConfigInfo> Standard(string organization) =>
        app.Store.Data.FlightStandards.Single(s => s.OrganizationId == Guid.Parse("5f000000-0000-4000-8000-" + organization)).Config;

    /// <summary>
    /// Takes the first word in each row shaped like a flight number, two letters or digits and then
    /// three or four digits, as in MU5105.
    /// </summary>
    static List<string> Listed(IRenderedComponent<Routes> cut) =>
        cut.FindAll(".oneRoute").Select(r => System.Text.RegularExpressions.Regex.Match(r.TextContent, @"\b[A-Z0-9]{2}\d{3,4}\b").Value).ToList();
}
