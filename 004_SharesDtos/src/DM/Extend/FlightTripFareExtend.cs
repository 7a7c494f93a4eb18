using Shares.Dtos.DM;

namespace Shares.Dtos.DM.Extend
{
    /// <summary>
    /// 航班行程运价扩展信息
    /// </summary>
    public sealed class FlightTripFareExtend
    {

        /// <summary>
        /// 票面价
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 是否协议运价
        /// </summary>
        public bool IsAgreement { get; set; }

        /// <summary>
        /// 协议账户
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// Y舱全价
        /// </summary>
        public decimal YFare { get; set; }

        /// <summary>
        /// 基本运价
        /// </summary>
        public decimal BasicFare { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 手续费
        /// </summary>
        public decimal Commission { get; set; }

        /// <summary>
        /// 运价基础代码
        /// </summary>
        public string FareBasisCode { get; set; }

        /// <summary>
        /// 退票政策
        /// </summary>
        public string[][] RefundMatrix { get; set; }

        /// <summary>
        /// 改签政策 
        /// </summary>
        public string[][] ReissueMatrix { get; set; }
    }

    /// <summary>
    /// 航班行程最低运价扩展信息
    /// </summary>
    public sealed class FlightTripLowestFareExtend
    {
        /// <summary>
        /// Amount side of the first pair; read together with CurrentDiscount.
        /// </summary>
        public decimal CurrentAmount { get; set; }

        /// <summary>
        /// Discount side of the first pair, in the same units as Discount.
        /// </summary>
        public decimal CurrentDiscount { get; set; }

        /// <summary>
        /// Amount side of the second pair; read together with Discount.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Discount side of the second pair.
        /// </summary>
        public decimal Discount { get; set; }
    }

}
