using System;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 客户（企业）信息
    /// </summary>
    public class DtoClientInfo
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 企业编码
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// 企业名称
        /// </summary>
        public string Name { get; set; } = "";
    }
}
