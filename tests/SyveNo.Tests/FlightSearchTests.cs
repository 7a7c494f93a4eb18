/*
 * Tests the flight search page and holds FlightSteps, the page steps the flight, booking and
 * exchange tests share. The search tests fill the search from a travel approval or set the
 * FlightStateContainer's SearchRq directly. They then check that each check stops the search with
 * its message, or that the round trip reaches the list as two legs. FlightSteps finds elements by
 * text and selector, waits where the pages load asynchronously, and accepts the reminders the list
 * can show on the way to a fare.
 */
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SyveNo.Models;
using SyveNo.State;
using Xunit;

namespace SyveNo.Tests;

[Collection(nameof(AppCollection))]
public class FlightSearchTests(AppHarness app)
{
    [Fact]
    public async Task An_approval_fills_two_travellers_cities_and_dates_and_the_round_trip_reaches_the_list_intact()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        FlightSteps.ClickText(cut, ".m-tab", "往返");
        cut.FindAll("span").First(s => s.TextContent == "出差申请单").Click();
        // Choosing this approval fills both travellers, the cities and both days.
        FlightSteps.ClickText(cut, ".oneApproval", "SQ20240002");
        FlightSteps.ButtonOf(cut, "确定").Click();
        // The travellers are shown joined by a comma.
        cut.WaitForText("张伟,李娜");
        cut.WaitForText("成都");
        FlightSteps.Search(cut);

        cut.WaitForText("3U8706");
        var state = FlightSteps.State(ctx);
        var today = app.Store.Today;
        Assert.Equal("往返", state.SearchRq.TripType.ToString());
        Assert.Equal(["张伟", "李娜"], state.SearchRq.Passengers.Select(p => p.EmployeeName));
        // The outbound leg keeps the approval's cities and day.
        Assert.Equal(("SZX", "CTU", today.AddDays(8)), (state.SearchRss![0].Departure!.CityCode, state.SearchRss[0].Arrive!.CityCode, state.SearchRss[0].DepartureDate));
        // The return leg swaps the cities and takes the approval's later day.
        Assert.Equal(("CTU", "SZX", today.AddDays(14)), (state.SearchRss[1].Departure!.CityCode, state.SearchRss[1].Arrive!.CityCode, state.SearchRss[1].DepartureDate));
        Assert.Contains("/flight-list/", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Each_search_check_shows_its_message_and_a_city_search_lists_cities_and_airports()
    {
        using var ctx = app.NewApp();
        var cut = await FlightSteps.OpenSearch(app, ctx);
        var rq = FlightSteps.State(ctx).SearchRq;

        // The departure picked by a city search: the airport 首都国际机场 has the arrival's code.
        cut.FindAll("div.do.py-2").First(d => d.TextContent.Contains("上海")).Click();
        // Typing in the city search lists matching cities and airports.
        cut.WaitForElement("input[placeholder^='支持城市名称']").Input("首都");
        cut.WaitForText("首都国际机场");
        // Only matches of the typed text are listed; airports of the previous city are not.
        Assert.DoesNotContain("虹桥", cut.Find(".m-dialog--active").TextContent);
        FlightSteps.ClickText(cut, ".AirportRow", "首都国际机场");
        // Picking the airport sets the departure to that airport's city code, the same code as the
        // arrival.
        cut.WaitForAssertion(() => Assert.Equal("PEK", rq.Departure?.CityCode));
        FlightSteps.SearchExpecting(cut, "出发和到达城市不能相同");

        rq.Departure = new ModelSelectedRegion { CityCode = "SHA", CityName = "上海" };
        rq.Passengers.Clear();
        // A business search with no traveller is refused.
        FlightSteps.SearchExpecting(cut, "因公出行人必选");

        rq.Passengers.Add(new ModelFlightPassenger { Rph = 1, EmployeeName = "张伟" });
        rq.TripType = "往返";
        rq.ArrivalDate = rq.DepartureDate!.Value.AddDays(-1);
        // A return day before the departure day is refused.
        FlightSteps.SearchExpecting(cut, "回程日期必须大于去程日期");
        rq.ArrivalDate = null;
        // A round trip without a return day is refused.
        FlightSteps.SearchExpecting(cut, "往返行程返程时间必选");
        rq.Arrival = null;
        FlightSteps.SearchExpecting(cut, "到达城市必选");
        // No search was run, so no results were kept in the state.
        Assert.Null(FlightSteps.State(ctx).SearchRss?.FirstOrDefault());
    }
}

/// <summary>The steps a person takes through the flight pages, shared by the flight tests.</summary>
static class FlightSteps
{
    /// <summary>
    /// Every step uses the app's one FlightStateContainer of this context, so tests can read and
    /// change the page's state.
    /// </summary>
    public static FlightStateContainer State(BunitContext ctx) => ctx.Services.GetRequiredService<FlightStateContainer>();

    public static AngleSharp.Dom.IElement ButtonOf(IRenderedComponent<Routes> cut, string text) =>
        cut.WaitForElements("button").Last(b => b.TextContent.Trim() == text);

    /// <summary>Finds and clicks the element in one step of the renderer, so no render comes in between.</summary>
    public static void ClickAt(IRenderedComponent<Routes> cut, string selector, int index) =>
        cut.InvokeAsync(() => cut.FindAll(selector)[index].Click()).GetAwaiter().GetResult();

    /// <summary>
    /// Retries the find and the click for up to ten seconds while the pages are still rendering,
    /// clicking the last element that contains the text.
    /// </summary>
    public static void ClickText(IRenderedComponent<Routes> cut, string selector, string text) =>
        cut.WaitForAssertion(() => cut.FindAll(selector).Last(e => e.TextContent.Contains(text)).Click(), TimeSpan.FromSeconds(10));

    public static async Task<IRenderedComponent<Routes>> OpenSearch(AppHarness app, BunitContext ctx)
    {
        var cut = await app.SignIn(ctx);
        ctx.Go("/flight-search");
        // The signed-in traveller's name shows once the search page has loaded.
        cut.WaitForText("张伟");
        return cut;
    }

    /// <summary>
    /// The page's first form is the search form.
    /// </summary>
    public static void Search(IRenderedComponent<Routes> cut) => cut.Find("form").Submit();

    public static void SearchExpecting(IRenderedComponent<Routes> cut, string message)
    {
        Search(cut);
        cut.WaitForText(message);
    }

    /// <summary>Adds a traveller from a tab of the search page's traveller selector (a colleague by default).</summary>
    public static void AddTraveller(IRenderedComponent<Routes> cut, string name, string tab = "同事")
    {
        // The box that shows the signed-in traveller opens the traveller selector.
        cut.FindAll("div.do").First(d => d.TextContent.Contains("张伟")).Click();
        ClickText(cut, ".m-tab", tab);
        ClickText(cut, ".oneUser .content", name);
        // The picker's lists end on their last page, with nothing to retry.
        cut.WaitForAssertion(() => Assert.Equal(["m-infinite-scroll m-infinite-scroll--empty"],
            cut.FindAll(".m-dialog--active .m-infinite-scroll").Select(e => e.ClassName)), TimeSpan.FromSeconds(10));
        ButtonOf(cut, "确定").Click();
        // The chosen traveller is shown after the signed-in one.
        cut.WaitForText("张伟," + name);
    }

    public static void Agree(IRenderedComponent<Routes> cut) =>
        cut.FindAll("div.mt-5").First(d => d.TextContent.Contains("我已确认乘客信息")).Click();

    /// <summary>Opens a flight of the list and books the fare of that cabin letter.</summary>
    public static void ChooseFare(IRenderedComponent<Routes> cut, string flightNo, string cabin)
    {
        ClickText(cut, ".oneRoute", flightNo);
        cut.WaitForText("舱位选择");
        // Whitespace is removed before matching the cabin letter followed by a slash; Single fails
        // if no fare or more than one fare of the list matches.
        cut.WaitForAssertion(() => cut.FindAll(".oneCabin").Single(c => Regex.Replace(c.TextContent, @"\s", "").Contains(cabin + "/"))
            .QuerySelector(".btnBookFlight")!.Click(), TimeSpan.FromSeconds(10));
        // A departure within six hours (tomorrow's morning flights, late in the day) is booked after its reminder.
        if (cut.Markup.Contains("临近航班起飞时间预订提醒"))
            ButtonOf(cut, "已知晓并确认预订").Click();
    }
}
