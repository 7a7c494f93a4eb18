namespace Shares.Dtos.Client
{
    /// <summary>
    /// 基础配置键值行（如退改原因选项），按上级编码取
    /// </summary>
    public class DtoBasicConfigKVRow
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string Key { get; set; } = "";

        /// <summary>
        /// 值（显示文本）
        /// </summary>
        public string Value { get; set; } = "";
    }
}
