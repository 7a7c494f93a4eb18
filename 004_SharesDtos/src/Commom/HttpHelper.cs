/*
 * The three public verbs all pass through SendAsync, each saying whether a JSON body is attached.
 * SendAsync reads the whole reply as text and tries to parse it as DtoRes<T>. Only after that does
 * it decide by HTTP status: failures are built by StatusMessage and Fail, while success returns
 * the parsed object with its Code set. JsonOptions serves both request serialization and reply
 * parsing, so changing it affects both directions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Commom
{
    /// <summary>
    /// JSON 请求帮助：发送请求并把应答读成 <see cref="DtoRes{T}"/>。
    /// 可写作 HttpHelper.GetObjAsync&lt;T&gt;(client, path) 或 client.GetObjAsync&lt;T&gt;(path)。
    /// 从不抛出异常：HTTP 非成功状态、网络错误、超时和无法解析的应答都变成 Success = false 的 DtoRes，
    /// Message 说明原因，Code 为 HTTP 状态码（没有 HTTP 应答时为 0）。
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// System.Text.Json 的 Web 默认设置：属性名 camelCase，读取时不区分大小写，允许字符串形式的数字；枚举按数字。
        /// </summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// GET path，应答读成 DtoRes&lt;T&gt;
        /// </summary>
        public static Task<DtoRes<T>> GetObjAsync<T>(this HttpClient client, string path)
        {
            return SendAsync<T>(client, HttpMethod.Get, path, null, false);
        }

        /// <summary>
        /// POST path，body 以 JSON 发送（按实际类型序列化；null 时发送 JSON null），应答读成 DtoRes&lt;T&gt;
        /// </summary>
        public static Task<DtoRes<T>> PostObjAsync<T>(this HttpClient client, string path, object? body = null)
        {
            return SendAsync<T>(client, HttpMethod.Post, path, body, true);
        }

        /// <summary>
        /// DELETE path，应答读成 DtoRes&lt;T&gt;
        /// </summary>
        public static Task<DtoRes<T>> DeleteObjAsync<T>(this HttpClient client, string path)
        {
            return SendAsync<T>(client, HttpMethod.Delete, path, null, false);
        }

        private static async Task<DtoRes<T>> SendAsync<T>(HttpClient client, HttpMethod method, string path, object? body, bool hasBody)
        {
            try
            {
                using var request = new HttpRequestMessage(method, path);
                if (hasBody)
                {
                    // Serializing by the runtime type keeps every property of the actual object,
                    // not only those of object; a null body falls back to typeof(object) and is
                    // written as JSON null.
                    request.Content = JsonContent.Create(body, body?.GetType() ?? typeof(object), options: JsonOptions);
                }
                using var response = await client.SendAsync(request);
                var code = (int)response.StatusCode;
                // The body is read whatever the status, so an error reply can still supply the
                // server's own message below.
                var text = response.Content == null ? "" : await response.Content.ReadAsStringAsync();

                // Stays null when the body is empty, whitespace, unparseable or the JSON literal
                // null.
                DtoRes<T>? res = null;
                string? parseError = null;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try
                    {
                        res = JsonSerializer.Deserialize<DtoRes<T>>(text, JsonOptions);
                    }
                    catch (JsonException ex)
                    {
                        // Only JSON errors are caught here; the text is kept for the failure
                        // message in case the status was successful.
                        parseError = ex.Message;
                    }
                }

                if (!response.IsSuccessStatusCode)
                {
                    // The server's own message is kept when its error body is a DtoRes; otherwise the status is described.
                    var message = !string.IsNullOrWhiteSpace(res?.Message) ? res!.Message : StatusMessage(response.StatusCode, response.ReasonPhrase);
                    return Fail<T>(message, code);
                }
                if (res == null)
                {
                    return Fail<T>(parseError == null ? $"服务器返回了空的应答({code})" : $"无法解析服务器应答：{parseError}", code);
                }
                // The HTTP status overwrites any Code in the body, and a JSON null Message becomes
                // empty; Success is left as the server sent it, so a 200 reply can still carry
                // Success false.
                res.Code = code;
                res.Message ??= "";
                return res;
            }
            catch (TaskCanceledException)
            {
                // Reached when HttpClient gives up on the request, as on its timeout; there is no
                // HTTP status, hence 0.
                return Fail<T>("请求超时，请稍后再试", 0);
            }
            catch (HttpRequestException ex)
            {
                // A status is present only when the exception carries one; connection failures
                // give 0.
                return Fail<T>($"网络请求失败：{ex.Message}", ex.StatusCode.HasValue ? (int)ex.StatusCode.Value : 0);
            }
            catch (Exception ex)
            {
                return Fail<T>($"请求失败：{ex.Message}", 0);
            }
        }

        private static string StatusMessage(HttpStatusCode status, string? reason)
        {
            // Example: a 500 with reason phrase Internal Server Error becomes 请求失败(500 Internal
            // Server Error).
            return status switch
            {
                HttpStatusCode.Unauthorized => "登录已失效，请重新登录(401)",
                HttpStatusCode.Forbidden => "没有权限执行此操作(403)",
                HttpStatusCode.NotFound => "请求的接口不存在(404)",
                _ => $"请求失败({(int)status} {reason})"
            };
        }

        private static DtoRes<T> Fail<T>(string message, int code)
        {
            return new DtoRes<T> { Success = false, Dto = default!, Message = message, Code = code };
        }
    }
}
