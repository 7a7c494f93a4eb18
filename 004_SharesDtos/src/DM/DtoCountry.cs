namespace Shares.Dtos.DM
{
    /// <summary>
    /// 国家/地区
    /// </summary>
    public class DtoCountry
    {
        /// <summary>
        /// 两字码，如 CN；证件的国籍、签发国存此值
        /// </summary>
        public string Id { get; set; } = "";

        /// <summary>
        /// 中文名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 英文名
        /// </summary>
        public string EnglishName { get; set; } = "";
    }
}
