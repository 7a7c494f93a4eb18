namespace Shares.Dtos.Client
{
    /// <summary>
    /// 登录取令牌请求；passWord 为用服务器公钥 RSA(OAEP-SHA256) 加密后的 base64
    /// </summary>
    public class GetTokenRequest
    {
        /// <summary>
        /// 企业编码
        /// </summary>
        public string clientCode { get; set; } = "";

        /// <summary>
        /// 工号（登录名）
        /// </summary>
        public string userName { get; set; } = "";

        /// <summary>
        /// 密码（发送前加密）
        /// </summary>
        public string passWord { get; set; } = "";

        /// <summary>
        /// 图形验证码
        /// </summary>
        public string verifyCode { get; set; } = "";

        /// <summary>
        /// 验证码标识：取验证码图片时的 sign
        /// </summary>
        public string verifyCodeSign { get; set; } = "";
    }
}
