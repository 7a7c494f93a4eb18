// Replacement for the travel back end (not the product's server): Provider/Flight — flights by origin, destination
// (city or airport codes) and date, and one route by the key the list gave out.
using Shares.Dtos.DM;
using static SyveNo.Server.ServerApp;

namespace SyveNo.Server;

public static class ProviderEndpoints
{
    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapPost("/Provider/Flight/GetFlightList", (ServerStore store, HttpContext http, DtoFlightRoute request) =>
        {
            if (request.Destinations.Count == 0)
                return Fail<List<ModelOneFlightRoute>>("请指定出发地、目的地和日期");
            var routes = new List<ModelOneFlightRoute>();
            foreach (var leg in request.Destinations)
            {
                if (string.IsNullOrWhiteSpace(leg.DepartureCode) || string.IsNullOrWhiteSpace(leg.ArrivalCode))
                    return Fail<List<ModelOneFlightRoute>>("请指定出发地和目的地");
                if (store.AirportsOf(leg.DepartureCode).Intersect(store.AirportsOf(leg.ArrivalCode)).Any())
                    return Fail<List<ModelOneFlightRoute>>("出发和到达城市不能相同");
                routes.AddRange(store.SearchFlights(leg.DepartureCode, leg.ArrivalCode, leg.DepartureDate));
            }
            return Ok(routes.WithLogos(http));
        });
        app.MapGet("/Provider/Flight/GetFlightDetail", (ServerStore store, HttpContext http, string? routeKey) =>
            store.FindRoute(routeKey) is { } route ? Ok(new List<ModelOneFlightRoute> { route }.WithLogos(http)[0]) : Fail<ModelOneFlightRoute>("该航班已不可预订，请重新查询"));
    }
}
