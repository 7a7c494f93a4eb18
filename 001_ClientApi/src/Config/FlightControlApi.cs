/*
 * Fetches the domestic flight control for one settlement entity through an HttpClient that the
 * factory builds in the constructor.
 */
using Commom;
using Shares.Dtos.Client;

namespace ClientApi.Config;

public class FlightControlApi
{
    private HttpClient _client;

    public FlightControlApi(Func<ClientInfo, HttpClient> funcClient, ClientInfo info)
    {
        _client = funcClient(info);
    }

    public async Task<DtoRes<DtoDomesticFlightControl>> GetDomesticFlightControl(Guid settlementEntityId)
    {
        // The Guid is written in its default hyphenated form.
        return await _client.GetObjAsync<DtoDomesticFlightControl>($"/Config/FlightControl/GetDomesticFlightControl?settlementEntityId={settlementEntityId}");
    }
}
