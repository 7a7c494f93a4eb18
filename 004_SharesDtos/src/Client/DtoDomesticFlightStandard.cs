using System.Collections.Generic;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 国内机票差旅标准（按用户组织）
    /// </summary>
    public class DtoDomesticFlightStandard
    {
        /// <summary>
        /// 各里程段的标准
        /// </summary>
        public List<DtoDomesticFlightStandardConfigInfo> Config { get; set; } = new List<DtoDomesticFlightStandardConfigInfo>();
    }

    /// <summary>
    /// 一条差旅标准；各项为 null 表示不管控该项
    /// </summary>
    public class DtoDomesticFlightStandardConfigInfo
    {
        /// <summary>
        /// 适用里程下限（公里，含）；上下限都为 0 表示不限里程
        /// </summary>
        public int StartMileage { get; set; }

        /// <summary>
        /// 适用里程上限（公里，不含）
        /// </summary>
        public int EndMileage { get; set; }

        /// <summary>
        /// 不允许乘机（全部或指定航线）
        /// </summary>
        public NotAllowedToFly? NotAllowedToFlyConfig { get; set; }

        /// <summary>
        /// 提前预订
        /// </summary>
        public BookedInAdvance? BookedInAdvanceConfig { get; set; }

        /// <summary>
        /// 舱位等级限制
        /// </summary>
        public ClassesAllowed? ClassesAllowedConfig { get; set; }

        /// <summary>
        /// 经济舱折扣限制
        /// </summary>
        public DiscountLimit? DiscountLimitConfig { get; set; }

        /// <summary>
        /// 低价管控
        /// </summary>
        public LowPriceControl? LowPriceControlConfig { get; set; }

        /// <summary>
        /// 不允许乘机；CityList 为空表示全部航线
        /// </summary>
        public class NotAllowedToFly
        {
            public List<NotAllowedCity> CityList { get; set; } = new List<NotAllowedCity>();
            public EnumControlMethod ControlMethod { get; set; }
        }

        /// <summary>
        /// 不允许的航线（双向）；ArrivalCityId 为 null 表示从出发城市出发的所有航线
        /// </summary>
        public class NotAllowedCity
        {
            public string DepartureCityId { get; set; } = "";
            public string DepartureCity { get; set; } = "";
            public string? ArrivalCityId { get; set; }
            public string ArrivalCity { get; set; } = "";
        }

        /// <summary>
        /// 需提前 Day 天预订；Discount 大于 0 时，未提前只能订该折扣及以下
        /// </summary>
        public class BookedInAdvance
        {
            public int Day { get; set; }
            public decimal Discount { get; set; }
            public EnumControlMethod ControlMethod { get; set; }
        }

        /// <summary>
        /// 只能预订的舱位等级
        /// </summary>
        public class ClassesAllowed
        {
            public List<EnumCabinLevel> AllowedCabinList { get; set; } = new List<EnumCabinLevel>();
            public EnumControlMethod ControlMethod { get; set; }
        }

        /// <summary>
        /// 普通经济舱只能预订 Discount 折及以下
        /// </summary>
        public class DiscountLimit
        {
            public decimal Discount { get; set; }
            public EnumControlMethod ControlMethod { get; set; }
        }

        /// <summary>
        /// 低价管控
        /// </summary>
        public class LowPriceControl
        {
            public EnumLowPriceType LowPriceType { get; set; }
            public EnumControlMethod ControlMethod { get; set; }
        }
    }
}
