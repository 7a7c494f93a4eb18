/*
 * Drives approvals through one HttpClient built by the factory in the constructor. The list query,
 * creation and cancellation post DTO bodies, and the single-item reads and the pending count use
 * GET query strings.
 */
using Commom;
using Shares;
using Shares.Dtos;
using Shares.Dtos.Client;
using Shares.Enums;

namespace ClientApi.Order;

public class ApprovalApi
{
    private HttpClient _client;

    public ApprovalApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<DtoPageList<DtoApproval>>> GetApprovalList(DtoApprovalsReq request)
    {
        // The filter goes in the POST body instead of the query string.
        return await _client.PostObjAsync<DtoPageList<DtoApproval>>("/Order/Approval/GetBusinessTripList", request);
    }
    public async Task<DtoRes<DtoApproval>> GetApproval(Guid approvalId)
    {
        return await _client.GetObjAsync<DtoApproval>($"/Order/Approval/GetBusinessTrip?approvalId={approvalId}");
    }
    public async Task<DtoRes<int>> GetPendingApprovalCount(EnumApprovalOrderType? type = null)
    {
        // With no type the URL ends in a bare "?"; otherwise the enum goes out as its integer
        // value.
        return await _client.GetObjAsync<int>("/Order/Approval/GetPendingApprovalCount?" + (type.HasValue ? $"type={(int)type.Value}" : ""));
    }
    public async Task<DtoRes<GetApproverRuleRes>> GetApproverRule(EnumApprovalOrderType type, Guid userOrganizationId)
    {
        // The type is cast to int so the query carries its number, not its name.
        return await _client.GetObjAsync<GetApproverRuleRes>($"/Order/Approval/GetApproverRule?type={(int)type}&userOrganizationId={userOrganizationId}");
    }
    public async Task<DtoRes<Guid>> CreateApprovalOrder(DtoCreateApprovalOrder req)
    {
        return await _client.PostObjAsync<Guid>("/Order/Approval/CreateApprovalOrder", req);
    }
    public async Task<DtoRes<DtoApprovalOrderDetailRes>> GetApprovalOrder(Guid? approvalOrderId, Guid? key, Guid? applicationId)
    {
        // Any of the three ids may be null and is then sent as an empty value.
        return await _client.GetObjAsync<DtoApprovalOrderDetailRes>($"/Order/Approval/GetApprovalOrder?ApprovalOrderId={approvalOrderId}&Key={key}&ApplicationId={applicationId}");
    }
    public async Task<DtoRes<bool>> CancelApprovalOrder(DtoCancelApprovalOrder req)
    {
        return await _client.PostObjAsync<bool>("/Order/Approval/CancelApprovalOrder", req);
    }
}
