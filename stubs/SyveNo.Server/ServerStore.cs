// Replacement for the travel back end (not the product's server): the data file's model, the state kept in memory,
// sign-in (RSA key, picture codes, tokens, signs) and the company's users and ID documents.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Shares.Dtos.Client;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Server;

#region data file
public class SeedData
{
    public SeedCompany Company { get; set; } = new();
    public List<DtoUserOrganization> Organizations { get; set; } = [];
    public List<SeedUser> Users { get; set; } = [];
    public List<SeedCredential> Credentials { get; set; } = [];
    public List<SeedStandard> FlightStandards { get; set; } = [];
    public List<SeedControl> FlightControls { get; set; } = [];
    public List<SeedApprovalRule> ApprovalRules { get; set; } = [];
    public List<SeedTrip> BusinessTrips { get; set; } = [];
    public List<DtoCountry> Countries { get; set; } = [];
    public List<SeedCity> Cities { get; set; } = [];
    public List<DtoAirportCity> Airports { get; set; } = [];
    public List<SeedAirline> Airlines { get; set; } = [];
    public List<SeedCabin> Cabins { get; set; } = [];
    public List<SeedSchedule> Schedules { get; set; } = [];
    public Dictionary<string, List<DtoBasicConfigKVRow>> ConfigKV { get; set; } = [];
    public List<SeedAppVersion> AppVersions { get; set; } = [];
    public List<SeedOrder> Orders { get; set; } = [];
}

public class SeedCompany { public Guid Id { get; set; } public string Code { get; set; } = ""; public string Name { get; set; } = ""; public string PcDomain { get; set; } = ""; }

public class SeedUser
{
    public Guid Id { get; set; }
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string Name { get; set; } = "";
    public string Phone { get; set; } = "";
    public string Email { get; set; } = "";
    public EnumGenderType Gender { get; set; }
    public bool IsJob { get; set; } = true;
    public int CreateDaysAgo { get; set; }
    public List<Guid> OrganizationIds { get; set; } = [];
    public DtoUserControl UserControl { get; set; } = new();
}

/// <summary>An ID document: OwnerId is the user who keeps it, Key the traveller it belongs to.</summary>
public class SeedCredential : DtoSetUserCredential
{
    public Guid Id { get; set; }
    public Guid OwnerId { get; set; }
    public int? ExpireYears { get; set; }
}

public class SeedStandard { public Guid OrganizationId { get; set; } public List<DtoDomesticFlightStandardConfigInfo> Config { get; set; } = []; }
public class SeedControl { public Guid SettlementEntityId { get; set; } public DtoDomesticFlightConfigInfo Config { get; set; } = new(); }
public class SeedApprovalRule { public EnumApprovalOrderType Type { get; set; } public Guid OrganizationId { get; set; } public bool IsNeedApproval { get; set; } public List<SeedApprovalLevel> Levels { get; set; } = []; }
public class SeedApprovalLevel { public bool All { get; set; } public List<string> Users { get; set; } = []; }

public class SeedTrip
{
    public Guid Id { get; set; }
    public string Number { get; set; } = "";
    public string Title { get; set; } = "";
    public string Category { get; set; } = "";
    public string Matter { get; set; } = "";
    public int StartDay { get; set; }
    public int EndDay { get; set; }
    public decimal Budget { get; set; }
    public string State { get; set; } = "";
    public string CreateUser { get; set; } = "";
    public List<string> Travellers { get; set; } = [];
    public string From { get; set; } = "";
    public List<string> To { get; set; } = [];
}

public class SeedCity { public string Id { get; set; } = ""; public string Code { get; set; } = ""; public string Name { get; set; } = ""; public string Pinyin { get; set; } = ""; public bool IsHot { get; set; } public List<string> Nearby { get; set; } = []; }
public class SeedAirline { public string Code { get; set; } = ""; public string Name { get; set; } = ""; }

public class SeedCabin
{
    public string Code { get; set; } = "";
    public string Class { get; set; } = "";
    public EnumCabinLevel Level { get; set; }
    public decimal Factor { get; set; }
    public int Seats { get; set; }
    public int MinDaysAhead { get; set; }
    /// <summary>Refund and change fees in percent of the fare: [2 hours or more before departure, later].</summary>
    public int[] Refund { get; set; } = [0, 0];
    public int[] Change { get; set; } = [0, 0];
    public string Baggage { get; set; } = "";
}

public class SeedSchedule
{
    public string No { get; set; } = "";
    public string From { get; set; } = "";
    public string FromT { get; set; } = "";
    public string To { get; set; } = "";
    public string ToT { get; set; } = "";
    public string Dep { get; set; } = "";
    public int Min { get; set; }
    public uint Tpm { get; set; }
    public decimal Y { get; set; }
    public string Aircraft { get; set; } = "";
    public bool Meal { get; set; }
    public DtoFlightRouteRet.DtoCodeShareFlight? CodeShare { get; set; }
    public SeedStop? Stop { get; set; }
}

public class SeedStop { public string City { get; set; } = ""; public int Min { get; set; } }
public class SeedAppVersion : DtoAppVersionRes { public string Os { get; set; } = ""; }

public class SeedOrder
{
    public Guid Id { get; set; }
    public string OrderNo { get; set; } = "";
    public string Booker { get; set; } = "";
    public List<string> Passengers { get; set; } = [];
    public EnumTravelMode TravelMode { get; set; }
    public int CreateDaysAgo { get; set; }
    public List<SeedLeg> Legs { get; set; } = [];
    /// <summary>"ticketed" (tickets issued and paid) or "booked" (waiting for approval or payment as the rules say).</summary>
    public string State { get; set; } = "";
    public Guid? ApprovalTripId { get; set; }
    public SeedLeg? Exchange { get; set; }
}

public class SeedLeg { public string Flight { get; set; } = ""; public int Day { get; set; } public string Cabin { get; set; } = ""; public string Reason { get; set; } = ""; }
#endregion

/// <summary>An approval record created by CreateApprovalOrder (or with a booking that needs approval).</summary>
public class ApprovalRecord
{
    public Guid CreatorId { get; set; }
    public Guid Key { get; set; }
    public List<Guid> ApplicationIds { get; set; } = [];
    public DateTimeOffset? ExpiredTime { get; set; }
    public DateTimeOffset CreateTime { get; set; }
    public DtoApprovalOrderDetailRes Detail { get; set; } = new();
}

public record Session(string Token, Guid UserId);

public partial class ServerStore
{
    public static readonly JsonSerializerOptions SeedJson = new(JsonSerializerDefaults.Web)
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        Converters = { new JsonStringEnumConverter() }
    };

    readonly RSA _rsa = RSA.Create(2048);
    readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);
    readonly ConcurrentDictionary<string, (string Code, DateTimeOffset Expires)> _verifyCodes = new();
    readonly ConcurrentDictionary<string, Session> _sessions = new();
    readonly ConcurrentDictionary<string, (Guid UserId, DateTimeOffset Expires)> _tokenSigns = new();

    /// <summary>Every change of users, documents, orders and approvals takes this lock.</summary>
    public object Gate { get; } = new();
    public SeedData Data { get; }
    public DateOnly Today { get; }
    /// <summary>host:port of the https address (the company's service domain and mobile site).</summary>
    public string ServiceDomain { get; }
    public List<DtoClientOrderDetail> Orders { get; } = [];
    public List<ApprovalRecord> Approvals { get; } = [];
    public TimeSpan TokenSignLifetime { get; set; } = TimeSpan.FromMinutes(30);

    public ServerStore(string dataFile, string serviceDomain)
    {
        Data = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(dataFile), SeedJson) ?? throw new InvalidDataException(dataFile);
        ServiceDomain = serviceDomain;
        Today = DateOnly.FromDateTime(DateTime.Now);
        foreach (var airport in Data.Airports)
            airport.CityName = City(airport.CityCode)?.Name ?? "";
        foreach (var credential in Data.Credentials.Where(c => c.ExpireYears != null))
            credential.ExpireDate = Today.AddYears(credential.ExpireYears!.Value);
        SeedOrders();
    }

    public SeedCompany Company => Data.Company;

    #region sign-in
    public string PublicKey => Convert.ToBase64String(_rsa.ExportSubjectPublicKeyInfo());

    /// <summary>A new 4-digit code for the sign (kept 10 minutes); the picture shows it.</summary>
    public string NewVerifyCode(string sign)
    {
        var code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
        _verifyCodes[sign] = (code, DateTimeOffset.Now.AddMinutes(10));
        return code;
    }

    /// <summary>Test hook: the code the picture for this sign shows, or null when none was asked for.</summary>
    public string? PeekVerifyCode(string sign) => _verifyCodes.TryGetValue(sign, out var v) ? v.Code : null;

    /// <summary>Checks the sign-in request; the code is used up by the attempt. Returns the token or the reason.</summary>
    public (string? Token, string Message) SignIn(GetTokenRequest req)
    {
        var codeOk = _verifyCodes.TryRemove(req.verifyCodeSign ?? "", out var kept) && kept.Expires > DateTimeOffset.Now;
        if (!string.Equals(req.clientCode?.Trim(), Company.Code, StringComparison.OrdinalIgnoreCase))
            return (null, "企业编号有误，请检查后重新输入");
        if (!codeOk)
            return (null, "验证码已失效，请点击图片刷新");
        if (kept.Code != req.verifyCode?.Trim())
            return (null, "验证码错误");
        string password;
        try
        {
            password = Encoding.UTF8.GetString(_rsa.Decrypt(Convert.FromBase64String(req.passWord ?? ""), RSAEncryptionPadding.OaepSHA256));
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            return (null, "密码无法解密，请重新登录");
        }
        var user = Data.Users.FirstOrDefault(u => string.Equals(u.UserName, req.userName?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (user == null || user.Password != password)
            return (null, "工号或密码错误");
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        _sessions[token] = new Session(token, user.Id);
        return (token, "登录成功");
    }

    public Session? FindSession(string? token) => token != null && _sessions.TryGetValue(token, out var s) ? s : null;

    /// <summary>A short-lived sign tied to the user's token (pay page, mobile site); URL-safe.</summary>
    public string NewTokenSign(Session session)
    {
        var sign = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        _tokenSigns[sign] = (session.UserId, DateTimeOffset.Now.Add(TokenSignLifetime));
        return sign;
    }

    public SeedUser? UserOfTokenSign(string? sign) =>
        sign != null && _tokenSigns.TryGetValue(sign, out var v) && v.Expires > DateTimeOffset.Now ? User(v.UserId) : null;

    /// <summary>HMAC of the user and the canonical JSON of a request, for BookOrderSign / CreateTicketExchangeApplySign.</summary>
    public string BusinessSign<T>(Guid userId, T request)
    {
        var text = userId + "|" + JsonSerializer.Serialize(request, Commom.HttpHelper.JsonOptions);
        return Convert.ToHexString(HMACSHA256.HashData(_secret, Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    public bool CheckBusinessSign<T>(Guid userId, T request, string? sign) =>
        !string.IsNullOrEmpty(sign) && CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(BusinessSign(userId, request)), Encoding.ASCII.GetBytes(sign.Trim()));
    #endregion

    #region users and documents
    public SeedUser? User(Guid id) => Data.Users.FirstOrDefault(u => u.Id == id);
    public SeedUser? UserByName(string userName) => Data.Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
    public List<DtoUserOrganization> OrganizationsOf(SeedUser user) => user.OrganizationIds.Select(id => Data.Organizations.First(o => o.Id == id)).ToList();
    public DtoUserOrganization MainOrganization(SeedUser user) => OrganizationsOf(user).OrderByDescending(o => o.IsMain).First();

    public DtoUser ToDtoUser(SeedUser u) => new()
    {
        Id = u.Id, Name = u.Name, UserName = u.UserName, Phone = u.Phone, Email = u.Email, Gender = u.Gender, IsJob = u.IsJob,
        CreateTime = new DateTimeOffset(Today.AddDays(-u.CreateDaysAgo).ToDateTime(new TimeOnly(9, 0))), OrganizationList = OrganizationsOf(u),
        UserControl = u.UserControl
    };

    public List<DtoOrderUser.Organization> OrderOrganizations(SeedUser u) =>
        OrganizationsOf(u).Select(o => new DtoOrderUser.Organization
        {
            Id = o.Id, IsMain = o.IsMain, CompanyId = o.CompanyId, CompanyCode = o.CompanyCode, CompanyName = o.CompanyName, DepartmentId = o.DepartmentId,
            DepartmentCode = o.DepartmentCode, DepartmentName = o.DepartmentName, SettlementEntityId = o.SettlementEntityId, SettlementEntityCode = o.SettlementEntityCode,
            SettlementEntityName = o.SettlementEntityName, CostCenterId = o.CostCenterId, CostCenterCode = o.CostCenterCode, CostCenterName = o.CostCenterName
        }).ToList();

    public static bool Matches(string? searchKey, params string?[] fields) =>
        string.IsNullOrWhiteSpace(searchKey) || fields.Any(f => f != null && f.Contains(searchKey.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Documents the user may see: those they keep, and those of the company's employees (for booking).</summary>
    public IEnumerable<SeedCredential> VisibleCredentials(Guid userId) =>
        Data.Credentials.Where(c => c.OwnerId == userId || (!c.IsOutUser && c.Key is Guid k && User(k) != null));

    public static string CredentialName(DtoSetUserCredential c) =>
        c.IdType == EnumIDType.身份证 || Common.StringHelper.IsContainsCN(c.Surname + c.GivenName) ? c.Surname + c.GivenName : c.Surname + "/" + c.GivenName;

    public T ToDtoCredential<T>(SeedCredential c) where T : DtoUserCredential, new()
    {
        var internalUser = User(c.IsOutUser ? c.OwnerId : c.Key ?? Guid.Empty);
        return new T
        {
            Id = c.Id, Key = c.Key ?? Guid.Empty, Name = CredentialName(c), Surname = c.Surname, GivenName = c.GivenName, IdType = c.IdType, IdNo = c.IdNo,
            Gender = c.Gender, BirthDate = c.BirthDate, ExpireDate = c.ExpireDate, HolderNationality = c.HolderNationality, IssueCountry = c.IssueCountry,
            Phone = c.Phone, IsOutUser = c.IsOutUser,
            // An outside traveller's document carries the organizations and controls of the employee
            // who keeps it, without that employee's name and staff number (it is not that person).
            InternalUser = internalUser == null ? null : new DtoInternalUser
            {
                Id = internalUser.Id, Name = c.IsOutUser ? "" : internalUser.Name, UserName = c.IsOutUser ? "" : internalUser.UserName,
                OrganizationList = OrderOrganizations(internalUser), UserControl = internalUser.UserControl
            }
        };
    }

    /// <summary>Adds (id null) or replaces one of the user's own documents; returns its id or the reason it was refused.</summary>
    public (Guid? Id, string Message) SetCredential(Guid userId, Guid? id, DtoSetUserCredential dto)
    {
        if (string.IsNullOrWhiteSpace(dto.Surname) || string.IsNullOrWhiteSpace(dto.GivenName) || string.IsNullOrWhiteSpace(dto.IdNo))
            return (null, "请填写完整的姓名和证件号码");
        if (dto.IdType == EnumIDType.身份证 && !Common.StringHelper.IdVerify(dto.IdNo))
            return (null, "身份证号码格式不正确");
        if (dto.IdType == EnumIDType.护照 && dto.ExpireDate == null)
            return (null, "请填写证件有效期");
        lock (Gate)
        {
            SeedCredential? credential = null;
            if (id != null)
            {
                credential = Data.Credentials.FirstOrDefault(c => c.Id == id);
                if (credential == null || credential.OwnerId != userId)
                    return (null, "未找到该证件或无权修改");
            }
            var key = dto.Key ?? credential?.Key ?? (dto.IsOutUser ? Guid.NewGuid() : userId);
            if (Data.Credentials.Any(c => c.Id != id && c.Key == key && c.IdType == dto.IdType && c.IdNo.Equals(dto.IdNo.Trim(), StringComparison.OrdinalIgnoreCase)))
                return (null, "该证件已存在");
            credential ??= new SeedCredential { Id = Guid.NewGuid(), OwnerId = userId };
            if (!Data.Credentials.Contains(credential))
                Data.Credentials.Add(credential);
            credential.UserId = userId;
            credential.Key = key;
            credential.Surname = dto.Surname.Trim();
            credential.GivenName = dto.GivenName.Trim();
            credential.IdType = dto.IdType;
            credential.IdNo = dto.IdNo.Trim().ToUpperInvariant();
            credential.Gender = dto.Gender;
            credential.BirthDate = dto.BirthDate;
            credential.ExpireDate = dto.ExpireDate;
            credential.HolderNationality = dto.HolderNationality;
            credential.IssueCountry = dto.IssueCountry;
            credential.Phone = dto.Phone;
            credential.IsOutUser = dto.IsOutUser;
            return (credential.Id, "保存成功");
        }
    }

    public string? DeleteCredential(Guid userId, Guid id)
    {
        lock (Gate)
        {
            var credential = Data.Credentials.FirstOrDefault(c => c.Id == id);
            if (credential == null || credential.OwnerId != userId)
                return "未找到该证件或无权删除";
            Data.Credentials.Remove(credential);
            return null;
        }
    }
    #endregion

    #region regions and rules
    public SeedCity? City(string? code) => Data.Cities.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase) || c.Id == code);
    public DtoAirportCity? Airport(string? code) => Data.Airports.FirstOrDefault(a => string.Equals(a.Code, code, StringComparison.OrdinalIgnoreCase));

    /// <summary>The airports a code names: all of a city's airports for a city code, otherwise the airport itself.</summary>
    public List<string> AirportsOf(string? code)
    {
        var city = City(code);
        if (city != null)
            return Data.Airports.Where(a => a.CityCode == city.Code).Select(a => a.Code).ToList();
        return Airport(code) is { } airport ? [airport.Code] : [];
    }

    public DtoDestinationCity ToDestination(SeedCity city, Func<DtoAirportCity, bool>? airportFilter = null)
    {
        static DtoDestinationAirport Map(DtoAirportCity a) => new() { Code = a.Code, Name = a.Name, CityName = a.CityName };
        return new DtoDestinationCity
        {
            CityId = city.Id, Code = city.Code, Name = city.Name, SimplePinyin = city.Pinyin, IsHot = city.IsHot,
            Airports = Data.Airports.Where(a => a.CityCode == city.Code && (airportFilter == null || airportFilter(a))).Select(Map).ToList(),
            Nearby = city.Nearby.Select(Airport).OfType<DtoAirportCity>().Select(Map).ToList()
        };
    }

    public GetApproverRuleRes ApproverRule(EnumApprovalOrderType type, Guid organizationId)
    {
        var rule = Data.ApprovalRules.FirstOrDefault(r => r.Type == type && r.OrganizationId == organizationId);
        return new GetApproverRuleRes
        {
            IsNeedApproval = rule?.IsNeedApproval == true,
            ApproverList = rule?.Levels.Select((l, i) => new GetApproverRuleRes.GetApproverRuleResApprover
            {
                Sort = i + 1, IsNeedApproval = l.All, UserInfoList = l.Users.Select(n => new DtoApprovalUser { UserName = n }).ToList()
            }).ToList() ?? []
        };
    }

    public DtoApproval ToDtoApproval(SeedTrip t)
    {
        var creator = UserByName(t.CreateUser);
        var org = creator == null ? null : MainOrganization(creator);
        DtoApproval.DtoApprovalCity CityOf(string id, string type) => new() { Type = type, CityId = id, CityName = City(id)?.Name ?? "", CountryId = "CN", CountryName = "中国" };
        return new DtoApproval
        {
            Id = t.Id, Title = t.Title, Category = t.Category, Matter = t.Matter, Number = t.Number, State = t.State, Budget = t.Budget,
            StartTime = Today.AddDays(t.StartDay), EndTime = Today.AddDays(t.EndDay), CreateUserId = creator?.Id ?? Guid.Empty,
            CreateUserName = creator?.Name ?? "", CreateUserUserName = creator?.UserName ?? "", CreateUserCompanyId = Company.Id,
            CreateUserCompanyCode = Company.Code, CreateUserCompanyName = Company.Name, CreateUserDepartmentId = org?.DepartmentId,
            CreateUserDepartmentCode = org?.DepartmentCode, CreateUserDepartmentName = org?.DepartmentName,
            CreateTime = new DateTimeOffset(Today.AddDays(Math.Min(-1, t.StartDay - 5)).ToDateTime(new TimeOnly(10, 0))),
            CityList = [CityOf(t.From, "出发地"), .. t.To.Select(c => CityOf(c, "目的地"))],
            ItineraryList = t.To.Select(c => new DtoApproval.DtoItinerary
            {
                Id = Guid.NewGuid(), Category = [t.Category], FromCity = CityOf(t.From, "出发地"), DestinationCity = CityOf(c, "目的地"),
                StartTime = new DateTimeOffset(Today.AddDays(t.StartDay).ToDateTime(TimeOnly.MinValue)),
                EndTime = new DateTimeOffset(Today.AddDays(t.EndDay).ToDateTime(TimeOnly.MinValue))
            }).ToList(),
            UserList = t.Travellers.Select(UserByName).OfType<SeedUser>().Select(u =>
            {
                var o = MainOrganization(u);
                return new DtoApproval.DtoUser
                {
                    Name = u.Name, UserId = u.Id, UserName = u.UserName, Key = u.Id, Phone = u.Phone, UserOrganizationId = o.Id, CompanyId = o.CompanyId,
                    CompanyCode = o.CompanyCode, CompanyName = o.CompanyName, DepartmentId = o.DepartmentId, DepartmentCode = o.DepartmentCode,
                    DepartmentName = o.DepartmentName, SettlementEntityId = o.SettlementEntityId, SettlementEntityCode = o.SettlementEntityCode,
                    SettlementEntityName = o.SettlementEntityName, CostCenterId = o.CostCenterId, CostCenterCode = o.CostCenterCode, CostCenterName = o.CostCenterName
                };
            }).ToList()
        };
    }
    #endregion
}
