// Replacement for the travel back end (not the product's server): Basic/Environment, Basic/Authorize, Basic/Base
// (sign-in picture, airline logos) and Basic/Region.
using System.Security.Cryptography;
using System.Text;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using static SyveNo.Server.ServerApp;

namespace SyveNo.Server;

public static class BasicEndpoints
{
    public static void Map(IEndpointRouteBuilder app, IEndpointRouteBuilder signedIn)
    {
        #region Environment
        app.MapGet("/Basic/Environment/GetEnvironment", (ServerStore store, string? domainName, string? clientCode) =>
        {
            var company = store.Company;
            var found = !string.IsNullOrWhiteSpace(clientCode)
                ? string.Equals(clientCode.Trim(), company.Code, StringComparison.OrdinalIgnoreCase)
                : !string.IsNullOrWhiteSpace(domainName) && (domainName == company.PcDomain || domainName == store.ServiceDomain);
            return found
                ? Ok(new DtoGetEnvironmentRes { DomainName = company.PcDomain, MobileDomainName = store.ServiceDomain, ServiceDomainName = store.ServiceDomain })
                : Fail<DtoGetEnvironmentRes>("未检索到可用企业编号信息");
        });
        signedIn.MapGet("/Basic/Environment/GetClientInfoByToken", (ServerStore store) =>
            Ok(new DtoClientInfo { Id = store.Company.Id, Code = store.Company.Code, Name = store.Company.Name }));
        app.MapGet("/Basic/Environment/GetAppVersion", (ServerStore store, string? os) =>
        {
            var row = store.Data.AppVersions.FirstOrDefault(v => string.Equals(v.Os, os, StringComparison.OrdinalIgnoreCase))
                ?? store.Data.AppVersions.FirstOrDefault(v => v.Os == "*");
            return row == null ? Fail<DtoAppVersionRes>("未找到版本信息")
                : Ok(new DtoAppVersionRes { Version = row.Version, Description = row.Description, AppUrl = row.AppUrl });
        });
        #endregion

        #region Authorize
        app.MapGet("/Basic/Authorize/GetPublicKey", (ServerStore store) => Ok(store.PublicKey));
        app.MapPost("/Basic/Authorize/GetToken", (ServerStore store, GetTokenRequest? request) =>
        {
            if (request == null)
                return Fail<string>("请求无效");
            var (token, message) = store.SignIn(request);
            return token == null ? Fail<string>(message) : Ok(token, message);
        });
        signedIn.MapGet("/Basic/Authorize/GetTokenSign", (ServerStore store, HttpContext http) => Ok(store.NewTokenSign(http.MySession())));
        #endregion

        #region Base
        app.MapGet("/Basic/Base/GetVerifyCode", (ServerStore store, HttpContext http, string? sign) =>
        {
            if (string.IsNullOrWhiteSpace(sign) || sign.Length > 100)
                return Results.BadRequest("sign 无效");
            http.Response.Headers.CacheControl = "no-store";
            return Results.Text(VerifyPicture(store.NewVerifyCode(sign)), "image/svg+xml", Encoding.UTF8);
        });
        app.MapGet("/Basic/Base/AirlineLogo/{code}.svg", (string code) =>
        {
            var hue = code.Sum(c => c) * 47 % 360;
            var svg = $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\" viewBox=\"0 0 32 32\"><circle cx=\"16\" cy=\"16\" r=\"15\" fill=\"hsl({hue},60%,40%)\"/>"
                + $"<text x=\"16\" y=\"21\" font-family=\"Arial,sans-serif\" font-size=\"13\" font-weight=\"bold\" fill=\"#fff\" text-anchor=\"middle\">{Escape(code.ToUpperInvariant())}</text></svg>";
            return Results.Text(svg, "image/svg+xml", Encoding.UTF8);
        });
        #endregion

        #region Region
        app.MapGet("/Basic/Region/GetCountryList", (ServerStore store, string? searchKey) =>
            Ok(store.Data.Countries.Where(c => ServerStore.Matches(searchKey, c.Id, c.Name, c.EnglishName)).ToList()));
        app.MapGet("/Basic/Region/GetCityList", (ServerStore store, string? searchKey) =>
            Ok(store.Data.Cities.Where(c => ServerStore.Matches(searchKey, c.Id, c.Code, c.Name, c.Pinyin))
                .Select(c => new DtoCity { Id = c.Id, Code = c.Code, Name = c.Name }).ToList()));
        app.MapGet("/Basic/Region/GetAirportList", (ServerStore store, string? searchKey, string? country, string? isGetNear) =>
        {
            if (!string.IsNullOrWhiteSpace(country) && !country.Equals("CN", StringComparison.OrdinalIgnoreCase))
                return Ok(new List<DtoAirportCity>());
            var list = store.Data.Airports.Where(a => ServerStore.Matches(searchKey, a.Code, a.Name, a.CityCode, a.CityName)).ToList();
            if (bool.TryParse(isGetNear, out var near) && near)
            {
                var nearby = list.Select(a => store.City(a.CityCode)).OfType<SeedCity>().SelectMany(c => c.Nearby).Select(store.Airport).OfType<DtoAirportCity>();
                list = list.Concat(nearby).DistinctBy(a => a.Code).ToList();
            }
            return Ok(list);
        });
        app.MapGet("/Basic/Region/GetDestinationAirportCities", (ServerStore store, string? hotOnly) =>
        {
            var onlyHot = bool.TryParse(hotOnly, out var h) && h;
            return Ok(store.Data.Cities.Where(c => !onlyHot || c.IsHot).OrderBy(c => c.Pinyin).Select(c => store.ToDestination(c)).ToList());
        });
        app.MapGet("/Basic/Region/GetDestinations", (ServerStore store, string? searchKey) =>
        {
            var result = new List<DtoDestinationCity>();
            foreach (var term in (searchKey ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                foreach (var city in store.Data.Cities.Where(c => c.Id == term || ServerStore.Matches(term, c.Code, c.Name, c.Pinyin)))
                    if (result.All(r => r.CityId != city.Id))
                        result.Add(store.ToDestination(city));
                foreach (var airport in store.Data.Airports.Where(a => ServerStore.Matches(term, a.Code, a.Name)))
                    if (result.All(r => r.Code != airport.CityCode) && store.City(airport.CityCode) is { } city)
                        result.Add(store.ToDestination(city, a => a.Code == airport.Code));
            }
            return Ok(result);
        });
        #endregion
    }

    public static string Escape(string text) => System.Net.WebUtility.HtmlEncode(text);

    /// <summary>An SVG picture of the code: each digit turned a little, with noise lines.</summary>
    static string VerifyPicture(string code)
    {
        var svg = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"30\" viewBox=\"0 0 100 30\"><rect width=\"100\" height=\"30\" fill=\"#eef2f7\"/>");
        for (var i = 0; i < 4; i++)
            svg.Append($"<line x1=\"{RandomNumberGenerator.GetInt32(0, 100)}\" y1=\"{RandomNumberGenerator.GetInt32(0, 30)}\" x2=\"{RandomNumberGenerator.GetInt32(0, 100)}\" y2=\"{RandomNumberGenerator.GetInt32(0, 30)}\" stroke=\"#9aa9c2\" stroke-width=\"1\"/>");
        for (var i = 0; i < code.Length; i++)
        {
            var x = 14 + i * 22;
            svg.Append($"<text x=\"{x}\" y=\"22\" transform=\"rotate({RandomNumberGenerator.GetInt32(-20, 21)} {x} 15)\" font-family=\"Arial,sans-serif\" font-size=\"20\" font-weight=\"bold\" fill=\"#003a8f\">{code[i]}</text>");
        }
        return svg.Append("</svg>").ToString();
    }
}
