// Replacement for the travel back end (not the product's server): Config/User (users, my information, ID documents),
// Config/BasicConfig and Config/FlightControl. All need the bearer token.
using System.Security.Cryptography;
using System.Text;
using Commom;
using Shares.Dtos.Client;
using Shares.Models;
using static SyveNo.Server.ServerApp;

namespace SyveNo.Server;

public static class ConfigEndpoints
{
    public static void Map(IEndpointRouteBuilder signedIn)
    {
        #region User
        signedIn.MapGet("/Config/User/GetUserList", (ServerStore store, int? pageNum, int? pageSize, string? organizationId, string? settlementEntityId, string? roleId, string? searchKey) =>
        {
            var orgId = ToGuid(organizationId);
            var entityId = ToGuid(settlementEntityId);
            var users = store.Data.Users.Where(u => u.IsJob && ServerStore.Matches(searchKey, u.Name, u.UserName, u.Phone)
                && (orgId == null || u.OrganizationIds.Contains(orgId.Value))
                && (entityId == null || store.OrganizationsOf(u).Any(o => o.SettlementEntityId == entityId))).ToList();
            return Ok(new DtoListRes<DtoUser> { Total = users.Count, List = Page(users, pageNum, pageSize).Select(store.ToDtoUser).ToList() });
        });
        signedIn.MapGet("/Config/User/GetUser", (ServerStore store, HttpContext http, string? userId) =>
        {
            var user = ToGuid(userId) is { } id ? store.User(id) : http.Me();
            return user == null ? Fail<DtoUser>("未找到该用户") : Ok(store.ToDtoUser(user));
        });
        signedIn.MapPost("/Config/User/UpdateMyUser", (ServerStore store, HttpContext http, DtoUpdateMyUserRequest request) =>
        {
            if (!string.IsNullOrWhiteSpace(request.Phone) && !System.Text.RegularExpressions.Regex.IsMatch(request.Phone.Trim(), @"^1\d{10}$"))
                return Fail<bool>("手机号码格式不正确");
            if (!string.IsNullOrWhiteSpace(request.Email) && !request.Email.Contains('@'))
                return Fail<bool>("邮箱格式不正确");
            lock (store.Gate)
            {
                var me = http.Me();
                me.Phone = request.Phone?.Trim() ?? "";
                me.Email = request.Email?.Trim() ?? "";
                me.Gender = request.Gender;
            }
            return Ok(true, "保存成功");
        });
        signedIn.MapGet("/Config/User/GetUserCredentialsList", (ServerStore store, HttpContext http, string? userId, string? key, int? pageNum, int? pageSize, string? searchKey) =>
        {
            var (owner, traveller) = (ToGuid(userId), ToGuid(key));
            List<SeedCredential> list;
            lock (store.Gate)
                list = store.VisibleCredentials(http.Me().Id)
                    .Where(c => traveller != null ? c.Key == traveller : owner == null || c.OwnerId == owner)
                    .Where(c => ServerStore.Matches(searchKey, ServerStore.CredentialName(c), c.IdNo, c.Phone)).ToList();
            return Ok(new DtoPageList<DtoUserCredential> { Total = list.Count, List = Page(list, pageNum, pageSize).Select(store.ToDtoCredential<DtoUserCredential>).ToList() });
        });
        signedIn.MapGet("/Config/User/GetUserCredentials", (ServerStore store, HttpContext http, Guid id) =>
        {
            SeedCredential? credential;
            lock (store.Gate)
                credential = store.VisibleCredentials(http.Me().Id).FirstOrDefault(c => c.Id == id);
            return credential == null ? Fail<DtoUserCredential>("未找到该证件") : Ok(store.ToDtoCredential<DtoUserCredential>(credential));
        });
        signedIn.MapPost("/Config/User/SetUserCredentials", (ServerStore store, HttpContext http, string? id, DtoSetUserCredential request) =>
        {
            var (savedId, message) = store.SetCredential(http.Me().Id, ToGuid(id), request);
            return savedId == null ? Fail<Guid>(message) : Ok(savedId.Value, message);
        });
        signedIn.MapDelete("/Config/User/DeleteUserCredentials", (ServerStore store, HttpContext http, Guid id) =>
            store.DeleteCredential(http.Me().Id, id) is { } error ? Fail<bool>(error) : Ok(true, "删除成功"));
        #endregion

        #region BasicConfig and FlightControl
        signedIn.MapGet("/Config/BasicConfig/GetBasicConfigKV", (ServerStore store, string? parentCode) =>
            store.Data.ConfigKV.TryGetValue(parentCode ?? "", out var rows) ? Ok(rows) : Fail<List<DtoBasicConfigKVRow>>("未找到该配置"));
        signedIn.MapGet("/Config/BasicConfig/GetBasicConfigList", (ServerStore store, string? parentId, int? pageNum, int? pageSize, string? searchKey) =>
        {
            var parent = ToGuid(parentId);
            var all = store.Data.ConfigKV.SelectMany(p => new[] { new DtoBasicConfig { Id = ConfigId(p.Key), Code = p.Key, Value = p.Key } }
                .Concat(p.Value.Select(r => new DtoBasicConfig { Id = ConfigId(p.Key + "/" + r.Key), ParentId = ConfigId(p.Key), Code = r.Key, Value = r.Value })));
            var list = all.Where(c => c.ParentId == parent && ServerStore.Matches(searchKey, c.Code, c.Value)).ToList();
            return Ok(new DtoListRes<DtoBasicConfig> { Total = list.Count, List = Page(list, pageNum, pageSize).ToList() });
        });
        signedIn.MapGet("/Config/FlightControl/GetDomesticFlightControl", (ServerStore store, Guid settlementEntityId) =>
            store.Data.FlightControls.FirstOrDefault(c => c.SettlementEntityId == settlementEntityId) is { } control
                ? Ok(new DtoDomesticFlightControl { Config = control.Config })
                : Fail<DtoDomesticFlightControl>("未找到该结算主体的国内机票管控配置"));
        #endregion
    }

    public static IEnumerable<T> Page<T>(IEnumerable<T> items, int? pageNum, int? pageSize)
    {
        var size = Math.Clamp(pageSize ?? 10, 1, 100);
        return items.Skip((Math.Max(pageNum ?? 1, 1) - 1) * size).Take(size);
    }

    static Guid ConfigId(string code) => new(MD5.HashData(Encoding.UTF8.GetBytes(code)));
}
