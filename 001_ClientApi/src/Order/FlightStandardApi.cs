/*
 * Fetches the domestic flight standard for a user's organization through an HttpClient built by
 * the factory in the constructor.
 */
using Commom;
using Shares.Dtos.Client;

namespace ClientApi.Order;

public class FlightStandardApi
{
    private HttpClient _client;

    public FlightStandardApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<DtoDomesticFlightStandard>> GetDomesticFlightStandard(Guid userOrganizationId)
    {
        return await _client.GetObjAsync<DtoDomesticFlightStandard>($"/Order/FlightStandard/GetDomesticFlightStandard?userOrganizationId={userOrganizationId}");
    }
}
