// Replacement for the travel back end (not the product's server): the data file's flight schedules materialised as
// flights for today .. today+30 with cabins, fares, seats and refund/change rules.
using System.Collections.Concurrent;
using System.Globalization;
using Shares.Dtos.DM;
using Shares.Enums;
using static Shares.Dtos.DM.DtoFlightRouteRet;
using static Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare;

namespace SyveNo.Server;

public partial class ServerStore
{
    public const int FlightDays = 30;
    public const decimal ServiceFee = 20, ExchangeServiceFee = 10;
    static readonly TimeSpan ChinaOffset = TimeSpan.FromHours(8);

    /// <summary>Seats sold per "routeKey|cabin".</summary>
    readonly ConcurrentDictionary<string, int> _sold = new();

    public static string RouteKey(string flightNumber, DateOnly date) => $"{flightNumber}-{date:yyyyMMdd}";

    public static string CabinLevelName(EnumCabinLevel level) => level.ToString();

    public static string DurationName(int minutes) => minutes >= 60 ? $"{minutes / 60}小时{(minutes % 60 > 0 ? $"{minutes % 60}分" : "")}" : $"{minutes}分";

    public (SeedSchedule Schedule, DateOnly Date)? ParseRouteKey(string? key)
    {
        var parts = key?.Split('-');
        if (parts is not { Length: 2 } || !DateOnly.TryParseExact(parts[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            return null;
        var schedule = Data.Schedules.FirstOrDefault(s => s.No.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
        return schedule == null ? null : (schedule, date);
    }

    /// <summary>Whether the flight is still offered: within today .. today+30 and not departed.</summary>
    public bool IsOffered(SeedSchedule s, DateOnly date) =>
        date >= Today && date <= Today.AddDays(FlightDays) && DepartureOf(s, date) > DateTime.Now;

    static DateTime DepartureOf(SeedSchedule s, DateOnly date) => date.ToDateTime(TimeOnly.ParseExact(s.Dep, "HH:mm", CultureInfo.InvariantCulture));

    /// <summary>Flights of one leg: origin and destination are city or airport codes.</summary>
    public List<ModelOneFlightRoute> SearchFlights(string from, string to, DateOnly date)
    {
        var fromAirports = AirportsOf(from);
        var toAirports = AirportsOf(to);
        return Data.Schedules.Where(s => fromAirports.Contains(s.From) && toAirports.Contains(s.To) && IsOffered(s, date))
            .Select(s => BuildRoute(s, date)).Where(r => r.Fares.Count > 0).OrderBy(r => r.DepartureTime).ToList();
    }

    public ModelOneFlightRoute? FindRoute(string? key) =>
        ParseRouteKey(key) is { } found && IsOffered(found.Schedule, found.Date) ? BuildRoute(found.Schedule, found.Date) : null;

    /// <summary>Fixed per flight and day, so prices differ between flights but stay the same between calls.</summary>
    static int Variation(string flightNumber, DateOnly date)
    {
        var h = 17;
        foreach (var c in flightNumber + date.DayNumber)
            h = unchecked(h * 31 + c);
        return Math.Abs(h % 16);
    }

    public ModelOneFlightRoute BuildRoute(SeedSchedule s, DateOnly date)
    {
        var from = Airport(s.From)!;
        var to = Airport(s.To)!;
        var fromCity = City(from.CityCode)!;
        var toCity = City(to.CityCode)!;
        var airline = Data.Airlines.FirstOrDefault(a => s.No.StartsWith(a.Code)) ?? new SeedAirline { Code = s.No[..2], Name = s.No[..2] };
        var departure = DepartureOf(s, date);
        var arrival = departure.AddMinutes(s.Min);
        var key = RouteKey(s.No, date);
        var flight = new DtoFlight
        {
            Id = "1", FlightNumber = s.No, Airline = airline.Code, AirlineName = airline.Name, AirlineSrc = $"/Basic/Base/AirlineLogo/{airline.Code}.svg",
            AircraftModelDesc = s.Aircraft, CodeShareFlight = s.CodeShare, IsMeal = s.Meal,
            DepartureCityId = fromCity.Id, DepartureCityName = fromCity.Name, DepartureAirport = from.Code, DepartureAirportName = from.Name, DepartureTerminal = s.FromT,
            ArrivalCityId = toCity.Id, ArrivalCityName = toCity.Name, ArrivalAirport = to.Code, ArrivalAirportName = to.Name, ArrivalTerminal = s.ToT,
            DepartureTime = departure, DepartureUtcTime = new DateTimeOffset(departure, ChinaOffset).ToUniversalTime(),
            ArrivalTime = arrival, ArrivalUtcTime = new DateTimeOffset(arrival, ChinaOffset).ToUniversalTime(),
            dayOffset = arrival.Date.Subtract(departure.Date).Days, DurationName = DurationName(s.Min), Tpm = s.Tpm,
            StopOver = s.Stop == null ? null : [new DtoStopOver { StopCityName = s.Stop.City, StopTimeName = DurationName(s.Stop.Min) }]
        };
        var route = new ModelOneFlightRoute
        {
            Key = key, Flights = [flight], DepartureCityId = fromCity.Id, ArrivalCityId = toCity.Id, DepartureAirportName = from.Name,
            ArrivalAirportName = to.Name, DepartureTerminal = s.FromT, ArrivalTerminal = s.ToT, DepartureTime = departure, ArrivalTime = arrival,
            dayOffset = flight.dayOffset, DurationName = flight.DurationName, IsDirectly = true
        };
        var daysAhead = date.DayNumber - Today.DayNumber;
        var variation = Variation(s.No, date);
        foreach (var cabin in Data.Cabins.Where(c => daysAhead >= c.MinDaysAhead))
        {
            var seats = Math.Max(0, cabin.Seats - (variation + cabin.Code[0]) % 3 - _sold.GetValueOrDefault(key + "|" + cabin.Code));
            if (seats == 0)
                continue;
            // Discounted economy cabins vary by flight and day (up to 15% cheaper); full fares do not.
            var factor = cabin.Factor < 1 ? cabin.Factor * (1 - variation / 100m) : cabin.Factor;
            var amount = Math.Round(s.Y * factor / 10m, 0) * 10m;
            var discount = cabin.Class == "Y" ? Math.Round(amount / s.Y * 10m, 1) : 10m;
            route.Fares.Add(new ModelFlightRouteFare
            {
                CabinClassName = cabin.Class, CabinCode = cabin.Code, CabinLevelName = CabinLevelName(cabin.Level), FareType = EnumFareType.普通,
                FareBasisCode = cabin.Code, MaxDiscount = discount, TotalAmount = amount, ServiceFee = ServiceFee, OfficeCodes = ["SHA888"],
                TotalTaxes = [new DtoTax { Code = "CN", Amount = 50 }, new DtoTax { Code = "YQ", Amount = s.Tpm > 800 ? 20 : 10 }],
                FareBasises =
                [
                    new FlightFareBasis
                    {
                        FlightRph = flight.Id, Code = cabin.Code, CabinCode = cabin.Code, CabinLevel = cabin.Level, CabinLevelName = CabinLevelName(cabin.Level),
                        CabinQuantity = (uint)seats, Amount = amount, BasicFare = amount, Discount = discount,
                        BaggageAllowance = new DtoBaggageAllowance { AllowanceFree = cabin.Baggage },
                        RefundMatrix = RuleMatrix(cabin.Refund, amount), ReissueMatrix = RuleMatrix(cabin.Change, amount)
                    }
                ]
            });
        }
        route.Amount = route.Fares.Count == 0 ? 0 : route.Fares.Min(f => f.TotalAmount);
        return route;
    }

    static string[][] RuleMatrix(int[] percents, decimal amount) =>
    [
        ["起飞前2小时（含）以前", "起飞前2小时以后"],
        percents.Select(p => p >= 100 ? "不可操作" : $"￥{Math.Round(amount * p / 100m, 0)}").ToArray(),
        percents.Select(p => (p < 100).ToString().ToLowerInvariant()).ToArray()
    ];

    public SeedCabin? Cabin(string? code) => Data.Cabins.FirstOrDefault(c => c.Code == code);

    /// <summary>The fee in percent for refunding or changing a ticket of this cabin now, for a flight leaving at departure.</summary>
    public static int FeePercent(int[] percents, DateTime departure) => departure - DateTime.Now >= TimeSpan.FromHours(2) ? percents[0] : percents[1];

    /// <summary>Takes seats of a fare; false when there are not enough left.</summary>
    public bool TakeSeats(ModelOneFlightRoute route, DtoFlightRouteFare fare, int count)
    {
        if (fare.FareBasises.Any(b => b.CabinQuantity < count))
            return false;
        _sold.AddOrUpdate(route.Key + "|" + fare.CabinCode, count, (_, sold) => sold + count);
        return true;
    }

    public void ReleaseSeats(string routeKey, string cabinCode, int count) =>
        _sold.AddOrUpdate(routeKey + "|" + cabinCode, 0, (_, sold) => Math.Max(0, sold - count));
}
