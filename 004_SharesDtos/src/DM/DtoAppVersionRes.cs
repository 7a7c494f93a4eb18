namespace Shares.Dtos.DM
{
    /// <summary>
    /// 应用版本信息；与当前版本号不同即提示升级
    /// </summary>
    public class DtoAppVersionRes
    {
        /// <summary>
        /// 版本号，如 1.0.3
        /// </summary>
        public string Version { get; set; } = "";

        /// <summary>
        /// 升级内容（可含 HTML 换行）
        /// </summary>
        public string Description { get; set; } = "";

        /// <summary>
        /// 安装包下载地址
        /// </summary>
        public string AppUrl { get; set; } = "";
    }
}
