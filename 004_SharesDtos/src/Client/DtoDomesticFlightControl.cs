namespace Shares.Dtos.Client
{
    /// <summary>
    /// 国内机票管控配置（按结算主体）
    /// </summary>
    public class DtoDomesticFlightControl
    {
        /// <summary>
        /// 配置内容
        /// </summary>
        public DtoDomesticFlightConfigInfo Config { get; set; } = new DtoDomesticFlightConfigInfo();
    }

    /// <summary>
    /// 国内机票管控配置内容
    /// </summary>
    public class DtoDomesticFlightConfigInfo
    {
        /// <summary>
        /// 显示出差申请单号
        /// </summary>
        public bool businessTripNumberDisplay { get; set; }

        /// <summary>
        /// 因公预订必须关联出差申请
        /// </summary>
        public bool BusinessTripNumberRequired { get; set; }

        /// <summary>
        /// 出行人必须是申请单上的人员
        /// </summary>
        public bool BusinessTripRequiredDesignateUser { get; set; }

        /// <summary>
        /// 管控出行人（按申请单人员）
        /// </summary>
        public bool BusinessTripControlUser { get; set; }

        /// <summary>
        /// 管控出行地点（只能选申请单上的城市）
        /// </summary>
        public bool BusinessTripControlTripPlace { get; set; }

        /// <summary>
        /// 允许申请单城市的临近机场
        /// </summary>
        public bool BusinessTripControlAdjacentAirport { get; set; }

        /// <summary>
        /// 管控出行日期（在申请单日期范围内）
        /// </summary>
        public bool BusinessTripControlTripDate { get; set; }

        /// <summary>
        /// 出行日期可早于申请开始日期的天数
        /// </summary>
        public int BusinessTripControlTripDateFirstFewDay { get; set; }

        /// <summary>
        /// 出行日期可晚于申请结束日期的天数
        /// </summary>
        public int BusinessTripControlTripDateNextFewDay { get; set; }

        /// <summary>
        /// 多人出行时按最高差标（有一人不超标即可预订）
        /// </summary>
        public bool BusinessTripReadStandardHeight { get; set; }

        /// <summary>
        /// 改签时同样管控
        /// </summary>
        public bool IsChangeControl { get; set; }

        /// <summary>
        /// 无差标的出行人也可预订
        /// </summary>
        public bool NoStandardBooking { get; set; }

        /// <summary>
        /// 超标原因：required 必填，hide 不显示，其他（含空）为选填
        /// </summary>
        public string ViolationReasonControl { get; set; } = "";
    }
}
