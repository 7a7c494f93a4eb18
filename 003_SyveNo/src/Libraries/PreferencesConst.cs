namespace SyveNo.Libraries
{
    /// <summary>
    /// Keys under which user data and the login token are stored on the device.
    /// </summary>
    public static class PreferencesConst
    {
        /// <summary>
        /// 个人信息
        /// </summary>
        public const string USER_INFO = "user_info";

        /// <summary>
        /// 客户端配置信息
        /// </summary>
        public const string CLIENT_INFO = "client_info";

        /// <summary>
        /// 自动登录Token
        /// </summary>
        public const string TOKEN = "oauth_token";
    }
}
