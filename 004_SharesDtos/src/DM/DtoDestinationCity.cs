using System.Collections.Generic;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 可选目的地城市，带其机场和临近机场
    /// </summary>
    public class DtoDestinationCity
    {
        /// <summary>
        /// 城市ID（与出差申请中城市的 CityId 对应）
        /// </summary>
        public string? CityId { get; set; }

        /// <summary>
        /// 城市三字码
        /// </summary>
        public string? Code { get; set; }

        /// <summary>
        /// 城市名
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// 拼音首字母（大写），城市索引按它分组
        /// </summary>
        public string SimplePinyin { get; set; } = "";

        /// <summary>
        /// 是否热门城市
        /// </summary>
        public bool IsHot { get; set; }

        /// <summary>
        /// 本城市的机场
        /// </summary>
        public List<DtoDestinationAirport>? Airports { get; set; }

        /// <summary>
        /// 临近城市的机场
        /// </summary>
        public List<DtoDestinationAirport>? Nearby { get; set; }
    }

    /// <summary>
    /// 目的地机场
    /// </summary>
    public class DtoDestinationAirport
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
        /// 所在城市名
        /// </summary>
        public string CityName { get; set; } = "";
    }
}
