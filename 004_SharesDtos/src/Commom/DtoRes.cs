namespace Commom
{
    /// <summary>
    /// 接口统一应答：Success 为 true 时 Dto 为结果；为 false 时 Message 说明原因。
    /// </summary>
    public class DtoRes<T>
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 结果数据；失败时为默认值
        /// </summary>
        public T Dto { get; set; }

        /// <summary>
        /// 提示信息，失败时为原因
        /// </summary>
        public string Message { get; set; } = "";

        /// <summary>
        /// HTTP 状态码；请求没有得到 HTTP 应答（网络错误、超时）时为 0。
        /// 401 表示未登录或登录已失效。
        /// </summary>
        public int Code { get; set; }
    }
}
