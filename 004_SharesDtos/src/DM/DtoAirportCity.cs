namespace Shares.Dtos.DM
{
    /// <summary>
    /// 机场及所在城市
    /// </summary>
    public class DtoAirportCity
    {
        /// <summary>
        /// 机场三字码
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// 机场名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 城市三字码
        /// </summary>
        public string CityCode { get; set; } = "";

        /// <summary>
        /// 城市名
        /// </summary>
        public string CityName { get; set; } = "";
    }
}
