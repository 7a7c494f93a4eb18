/*
 * Holds the client settings handed to each API class's HttpClient factory; every property starts
 * as an empty string.
 */
namespace ClientApi;

public class ClientInfo
{
    public string Code { get; set; } = "";

    public string Name { get; set; } = "";

    public string PCDomain { get; set; } = "";

    public string MobileDomain { get; set; } = "";

    public string ServiceDomain { get; set; } = "";
}
