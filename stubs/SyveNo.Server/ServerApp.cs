// Replacement for the travel back end (not the product's server): one ASP.NET Core app on two addresses, the central
// API (MiroNex, the app's base address) and the company's service domain (ClientApi, https with the development
// certificate). Every path is served on both.
using Commom;

namespace SyveNo.Server;

public static class ServerApp
{
    public const string DefaultUrls = "http://127.0.0.1:26000;https://localhost:26001";
    public const string DefaultServiceDomain = "localhost:26001";

    /// <summary>
    /// Builds the server. Addresses: config key "SyveNo:Urls" or "--urls", default <see cref="DefaultUrls"/>;
    /// the service domain GetEnvironment returns: "SyveNo:ServiceDomain", default the host:port of the https address.
    /// The data file defaults to data.json beside the assembly. The state is <c>app.Services.GetRequiredService&lt;ServerStore&gt;()</c>.
    /// </summary>
    public static WebApplication Build(string[] args, string? dataFile = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(ServerApp).Assembly.GetName().Name,
            EnvironmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? Environments.Development
        });
        var urls = builder.Configuration["SyveNo:Urls"] ?? ArgValue(args, "--urls") ?? DefaultUrls;
        builder.WebHost.UseUrls(urls);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var httpsUrl = urls.Split(';', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        var serviceDomain = builder.Configuration["SyveNo:ServiceDomain"]
            ?? (httpsUrl == null ? DefaultServiceDomain : new Uri(httpsUrl.Replace("://+", "://localhost").Replace("://*", "://localhost")).Authority);
        dataFile ??= builder.Configuration["SyveNo:DataFile"] ?? Path.Combine(Path.GetDirectoryName(typeof(ServerApp).Assembly.Location)!, "data.json");
        builder.Services.AddSingleton(new ServerStore(dataFile, serviceDomain));

        var app = builder.Build();
        var signedIn = app.MapGroup("").AddEndpointFilter(RequireSignIn);
        BasicEndpoints.Map(app, signedIn);
        ConfigEndpoints.Map(signedIn);
        OrderEndpoints.Map(signedIn);
        ProviderEndpoints.Map(app);
        PageEndpoints.Map(app);
        return app;
    }

    static string? ArgValue(string[] args, string name)
    {
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == name && i + 1 < args.Length)
                return args[i + 1];
            if (args[i].StartsWith(name + "=", StringComparison.Ordinal))
                return args[i][(name.Length + 1)..];
        }
        return null;
    }

    /// <summary>The bearer token must name a session; otherwise 401 with a DtoRes body.</summary>
    static async ValueTask<object?> RequireSignIn(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
    {
        var http = context.HttpContext;
        var store = http.RequestServices.GetRequiredService<ServerStore>();
        var header = http.Request.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        var session = store.FindSession(token);
        var user = session == null ? null : store.User(session.UserId);
        if (session == null || user == null)
            return Results.Json(new DtoRes<object> { Success = false, Message = "登录已失效，请重新登录", Code = 401 }, statusCode: 401);
        http.Items[nameof(Session)] = session;
        http.Items[nameof(SeedUser)] = user;
        return await next(context);
    }

    public static SeedUser Me(this HttpContext http) => (SeedUser)http.Items[nameof(SeedUser)]!;
    public static Session MySession(this HttpContext http) => (Session)http.Items[nameof(Session)]!;

    /// <summary>Query ids arrive as text because the clients send absent ones as empty values ("id=").</summary>
    public static Guid? ToGuid(string? text) => Guid.TryParse(text, out var id) ? id : null;

    /// <summary>Airline logos are served here, so their paths become absolute addresses of this server for the browser.</summary>
    public static List<T> WithLogos<T>(this List<T> routes, HttpContext http) where T : Shares.Dtos.DM.DtoFlightRouteRet
    {
        foreach (var flight in routes.SelectMany(r => r.Flights).Where(f => f.AirlineSrc.StartsWith('/')))
            flight.AirlineSrc = $"{http.Request.Scheme}://{http.Request.Host}{flight.AirlineSrc}";
        return routes;
    }

    /// <summary>A copy taken under the store's lock, so the answer is not written while another request changes it.</summary>
    public static T Snapshot<T>(T value) => System.Text.Json.JsonSerializer.Deserialize<T>(System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(value, HttpHelper.JsonOptions), HttpHelper.JsonOptions)!;

    public static DtoRes<T> Ok<T>(T dto, string message = "") => new() { Success = true, Dto = dto, Message = message, Code = 200 };
    public static DtoRes<T> Fail<T>(string message) => new() { Success = false, Dto = default!, Message = message, Code = 200 };
}
