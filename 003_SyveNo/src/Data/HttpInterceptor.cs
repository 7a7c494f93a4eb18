using System.Net.Http.Headers;
using SyveNo.Libraries;

namespace SyveNo.Data
{
    /// <summary>
    /// The handler under both HttpClients: every request carries the stored sign-in token as its bearer.
    /// </summary>
    public class HttpInterceptor : DelegatingHandler
    {
        public HttpInterceptor()
        {
            InnerHandler = new HttpClientHandler();
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string? token = PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN);
            if (!string.IsNullOrWhiteSpace(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
