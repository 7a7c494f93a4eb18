using System;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 基础配置
    /// </summary>
    public class DtoBasicConfig
    {
        public Guid Id { get; set; }

        /// <summary>
        /// 上级配置；顶级为 null
        /// </summary>
        public Guid? ParentId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; } = "";
    }
}
