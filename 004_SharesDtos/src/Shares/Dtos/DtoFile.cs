namespace Shares.Dtos
{
    /// <summary>
    /// 附件
    /// </summary>
    public class DtoFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 下载地址
        /// </summary>
        public string Url { get; set; } = "";
    }
}
