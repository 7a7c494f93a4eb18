namespace Shares.Dtos.DM
{
    /// <summary>
    /// 城市
    /// </summary>
    public class DtoCity
    {
        /// <summary>
        /// 城市ID
        /// </summary>
        public string Id { get; set; } = "";

        /// <summary>
        /// 城市三字码
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// 城市名
        /// </summary>
        public string Name { get; set; } = "";
    }
}
