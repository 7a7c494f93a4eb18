using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 航班行程（查询结果）：一个行程由一个或多个航班（中转）组成，带可选运价。
    /// 时间为当地时间；UTC 时间在航班上。
    /// </summary>
    public class DtoFlightRouteRet
    {
        /// <summary>
        /// 行程标识；取详情、预订时回传
        /// </summary>
        public string Key { get; set; } = "";

        /// <summary>
        /// 组成行程的航班，按顺序
        /// </summary>
        public List<DtoFlight> Flights { get; set; } = new List<DtoFlight>();

        /// <summary>
        /// 出发城市ID
        /// </summary>
        public string DepartureCityId { get; set; } = "";

        /// <summary>
        /// 到达城市ID
        /// </summary>
        public string ArrivalCityId { get; set; } = "";

        /// <summary>
        /// 出发机场名
        /// </summary>
        public string DepartureAirportName { get; set; } = "";

        /// <summary>
        /// 到达机场名
        /// </summary>
        public string ArrivalAirportName { get; set; } = "";

        /// <summary>
        /// 出发航站楼
        /// </summary>
        public string DepartureTerminal { get; set; } = "";

        /// <summary>
        /// 到达航站楼
        /// </summary>
        public string ArrivalTerminal { get; set; } = "";

        /// <summary>
        /// 出发时间（当地）
        /// </summary>
        public DateTime DepartureTime { get; set; }

        /// <summary>
        /// 到达时间（当地）
        /// </summary>
        public DateTime ArrivalTime { get; set; }

        /// <summary>
        /// 到达比出发晚的天数（跨天 +1）
        /// </summary>
        public int dayOffset { get; set; }

        /// <summary>
        /// 全程时长文字，如 2小时15分
        /// </summary>
        public string DurationName { get; set; } = "";

        /// <summary>
        /// 是否直飞；false 为中转
        /// </summary>
        public bool IsDirectly { get; set; }

        /// <summary>
        /// 最低价（列表显示的起价）
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 列表中是否展开中转详情（仅界面用，不序列化）
        /// </summary>
        [JsonIgnore]
        public bool zzShow { get; set; }

        /// <summary>
        /// 航班
        /// </summary>
        public class DtoFlight
        {
            /// <summary>
            /// 航班在行程中的标识；运价的 FlightRph 指向它
            /// </summary>
            public string Id { get; set; } = "";

            /// <summary>
            /// 航班号，如 CA1501
            /// </summary>
            public string FlightNumber { get; set; } = "";

            /// <summary>
            /// 航司两字码
            /// </summary>
            public string Airline { get; set; } = "";

            /// <summary>
            /// 航司名
            /// </summary>
            public string AirlineName { get; set; } = "";

            /// <summary>
            /// 航司图标地址
            /// </summary>
            public string AirlineSrc { get; set; } = "";

            /// <summary>
            /// 机型说明
            /// </summary>
            public string AircraftModelDesc { get; set; } = "";

            /// <summary>
            /// 共享航班的实际承运；非共享为 null
            /// </summary>
            public DtoCodeShareFlight? CodeShareFlight { get; set; }

            /// <summary>
            /// 是否有餐食
            /// </summary>
            public bool IsMeal { get; set; }

            public string DepartureCityId { get; set; } = "";
            public string DepartureCityName { get; set; } = "";

            /// <summary>
            /// 出发机场三字码
            /// </summary>
            public string DepartureAirport { get; set; } = "";
            public string DepartureAirportName { get; set; } = "";
            public string DepartureTerminal { get; set; } = "";

            public string ArrivalCityId { get; set; } = "";
            public string ArrivalCityName { get; set; } = "";

            /// <summary>
            /// 到达机场三字码
            /// </summary>
            public string ArrivalAirport { get; set; } = "";
            public string ArrivalAirportName { get; set; } = "";
            public string ArrivalTerminal { get; set; } = "";

            /// <summary>
            /// 起飞时间（当地）
            /// </summary>
            public DateTime DepartureTime { get; set; }

            /// <summary>
            /// 起飞时间（UTC）
            /// </summary>
            public DateTimeOffset DepartureUtcTime { get; set; }

            /// <summary>
            /// 到达时间（当地）
            /// </summary>
            public DateTime ArrivalTime { get; set; }

            /// <summary>
            /// 到达时间（UTC）
            /// </summary>
            public DateTimeOffset ArrivalUtcTime { get; set; }

            /// <summary>
            /// 到达比起飞晚的天数
            /// </summary>
            public int dayOffset { get; set; }

            /// <summary>
            /// 飞行时长文字
            /// </summary>
            public string DurationName { get; set; } = "";

            /// <summary>
            /// 里程（公里）
            /// </summary>
            public uint Tpm { get; set; }

            /// <summary>
            /// 经停；无经停为空
            /// </summary>
            public List<DtoStopOver>? StopOver { get; set; }

            /// <summary>
            /// 与下一航班是否在同一机场中转
            /// </summary>
            public bool IsSameTransitAirport { get; set; } = true;

            /// <summary>
            /// 与下一航班之间的中转时长文字
            /// </summary>
            public string TransitDurationName { get; set; } = "";

            /// <summary>
            /// 与下一航班之间的中转时长（分钟）；最后一个航班为 0
            /// </summary>
            public int TransitDuration { get; set; }
        }

        /// <summary>
        /// 共享航班的实际承运
        /// </summary>
        public class DtoCodeShareFlight
        {
            public string AirlineName { get; set; } = "";
            public string FlightNumber { get; set; } = "";
        }

        /// <summary>
        /// 经停
        /// </summary>
        public class DtoStopOver
        {
            /// <summary>
            /// 经停城市
            /// </summary>
            public string StopCityName { get; set; } = "";

            /// <summary>
            /// 经停时长文字
            /// </summary>
            public string StopTimeName { get; set; } = "";
        }

        /// <summary>
        /// 运价：一个舱位组合（每个航班一个运价基础）
        /// </summary>
        public class DtoFlightRouteFare
        {
            /// <summary>
            /// 舱位类别：Y 经济、C 公务、F 头等；组合时如 "Y/C"
            /// </summary>
            public string CabinClassName { get; set; } = "";

            /// <summary>
            /// 舱位代码（组合时用 / 连接）
            /// </summary>
            public string CabinCode { get; set; } = "";

            /// <summary>
            /// 舱位等级名，如 经济舱
            /// </summary>
            public string CabinLevelName { get; set; } = "";

            /// <summary>
            /// 运价类型
            /// </summary>
            public EnumFareType FareType { get; set; }

            /// <summary>
            /// 运价基础代码
            /// </summary>
            public string FareBasisCode { get; set; } = "";

            /// <summary>
            /// 协议账户
            /// </summary>
            public string AccountCode { get; set; } = "";

            /// <summary>
            /// 是否协议价
            /// </summary>
            public bool IsAgreemnt { get; set; }

            /// <summary>
            /// 最高折扣（10 为全价）
            /// </summary>
            public decimal MaxDiscount { get; set; }

            /// <summary>
            /// 票价（每人）
            /// </summary>
            public decimal TotalAmount { get; set; }

            /// <summary>
            /// 税费（每人）：Code 为 CN（机场建设费）、YQ（燃油费）
            /// </summary>
            public List<DtoTax> TotalTaxes { get; set; } = new List<DtoTax>();

            /// <summary>
            /// 服务费（每人）
            /// </summary>
            public decimal ServiceFee { get; set; }

            /// <summary>
            /// 改签：应付总额（每人）= 票价差 + 税差 + 改期费
            /// </summary>
            public decimal ExchangeAmount { get; set; }

            /// <summary>
            /// 改签：票价差
            /// </summary>
            public decimal FareDifference { get; set; }

            /// <summary>
            /// 改签：税差
            /// </summary>
            public decimal TaxDifference { get; set; }

            /// <summary>
            /// 改签：改期费
            /// </summary>
            public decimal ExchangeFee { get; set; }

            /// <summary>
            /// 出票 Office
            /// </summary>
            public List<string> OfficeCodes { get; set; } = new List<string>();

            /// <summary>
            /// 各航班的运价基础
            /// </summary>
            public List<FlightFareBasis> FareBasises { get; set; } = new List<FlightFareBasis>();

            /// <summary>
            /// 预订人数（界面计算用）
            /// </summary>
            [JsonIgnore]
            public int PassengerCount { get; set; }

            /// <summary>
            /// 按差旅标准算出的超标项（界面计算用）
            /// </summary>
            [JsonIgnore]
            public List<OverStandardItem> OverStandards { get; set; } = new List<OverStandardItem>();

            /// <summary>
            /// 不显示超标标记（界面用）
            /// </summary>
            [JsonIgnore]
            public bool OverStandardsHide { get; set; }

            /// <summary>
            /// 税费
            /// </summary>
            public class DtoTax
            {
                public string Code { get; set; } = "";
                public int Amount { get; set; }
            }

            /// <summary>
            /// 一个航班的运价基础
            /// </summary>
            public class FlightFareBasis
            {
                /// <summary>
                /// 对应航班的 Id
                /// </summary>
                public string FlightRph { get; set; } = "";

                /// <summary>
                /// 运价基础代码；组合运价里可能为空
                /// </summary>
                public string Code { get; set; } = "";

                public string CabinCode { get; set; } = "";
                public EnumCabinLevel CabinLevel { get; set; }
                public string CabinLevelName { get; set; } = "";

                /// <summary>
                /// 剩余座位数
                /// </summary>
                public uint CabinQuantity { get; set; }

                /// <summary>
                /// 票面价
                /// </summary>
                public decimal Amount { get; set; }

                /// <summary>
                /// 基本运价
                /// </summary>
                public decimal BasicFare { get; set; }

                /// <summary>
                /// 手续费
                /// </summary>
                public decimal Commission { get; set; }

                /// <summary>
                /// 折扣率
                /// </summary>
                public decimal Discount { get; set; }

                /// <summary>
                /// 行李额
                /// </summary>
                public DtoBaggageAllowance BaggageAllowance { get; set; } = new DtoBaggageAllowance();

                /// <summary>
                /// 退票规则：[0] 时间段文字，[1] 费用，[2] "true"/"false" 是否适用
                /// </summary>
                public string[][]? RefundMatrix { get; set; }

                /// <summary>
                /// 改期规则，格式同 RefundMatrix
                /// </summary>
                public string[][]? ReissueMatrix { get; set; }
            }

            /// <summary>
            /// 行李额
            /// </summary>
            public class DtoBaggageAllowance
            {
                /// <summary>
                /// 免费行李额文字，如 20KG
                /// </summary>
                public string AllowanceFree { get; set; } = "";
            }

            /// <summary>
            /// 一条超标项
            /// </summary>
            public class OverStandardItem
            {
                /// <summary>
                /// 乘机人序号
                /// </summary>
                public int PassengerRph { get; set; }

                /// <summary>
                /// 第几程（从 1 开始）
                /// </summary>
                public int FareRouteIndex { get; set; }

                /// <summary>
                /// 行程 Key
                /// </summary>
                public string FareRouteKey { get; set; } = "";

                /// <summary>
                /// 超标说明
                /// </summary>
                public string OverStandardTitle { get; set; } = "";

                /// <summary>
                /// 管控方式
                /// </summary>
                public EnumControlMethod Method { get; set; }
            }
        }
    }
}
