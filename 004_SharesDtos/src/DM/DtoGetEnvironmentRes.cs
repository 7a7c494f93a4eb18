namespace Shares.Dtos.DM
{
    /// <summary>
    /// 企业的环境配置：各端域名（不含协议）
    /// </summary>
    public class DtoGetEnvironmentRes
    {
        /// <summary>
        /// PC 端域名
        /// </summary>
        public string DomainName { get; set; } = "";

        /// <summary>
        /// 移动端域名
        /// </summary>
        public string MobileDomainName { get; set; } = "";

        /// <summary>
        /// 企业服务域名（ClientApi 的地址 https://{ServiceDomainName}）
        /// </summary>
        public string ServiceDomainName { get; set; } = "";
    }
}
