using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Shares.Enums;

namespace Shares.Dtos.DM
{
    /// <summary>
    /// 客户订单详情
    /// </summary>
    public class DtoClientOrderDetail
    {
        /// <summary>
        /// Identifies this order; the order's trips, fees, tickets and travels point back to it or
        /// to each other through Key fields rather than object nesting.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderNo { get; set; } = "";

        #region 金额
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaidInAmount { get; set; }

        /// <summary>
        /// 未支付金额
        /// </summary>
        public decimal UnPaidInAmount { get; set; }

        /// <summary>
        /// 处理类型
        /// </summary>
        public EnumHandleType HandleType { get; set; }

        /// <summary>
        /// 支付状态
        /// </summary>
        public EnumPaidState PaidState { get; set; }

        /// <summary>
        /// 支付状态名称
        /// </summary>
        public string PaidStateName { get; set; } = "";

        /// <summary>
        /// 机票申请类型名称
        /// </summary>
        public string FlightTicketApplyTypeName { get; set; } = "";

        /// <summary>
        /// 乘机人
        /// </summary>
        public List<DtoClientOrderPassenger> Passengers { get; set; } = new List<DtoClientOrderPassenger>();

        /// <summary>
        /// 机票
        /// </summary>
        public List<DtoClientOrderFlightTicket> FlightTickets { get; set; } = new List<DtoClientOrderFlightTicket>();

        /// <summary>
        /// 航班行程
        /// </summary>
        public List<DtoClientOrderFlightTrip> FlightTrips { get; set; } = new List<DtoClientOrderFlightTrip>();

        /// <summary>
        /// 差旅信息
        /// </summary>
        public List<DtoClientOrderTravel> Travels { get; set; } = new List<DtoClientOrderTravel>();

        /// <summary>
        /// 费用
        /// </summary>
        public List<DtoClientOrderFee> Fees { get; set; } = new List<DtoClientOrderFee>();

        /// <summary>
        /// 支付信息
        /// </summary>
        public List<DtoClientOrderPayment> Payments { get; set; } = new List<DtoClientOrderPayment>();

        /// <summary>
        /// 机票申请
        /// </summary>
        public List<DtoFlightTicketApply> FlightTicketApplies { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTimeOffset CreateTime { get; set; }

        /// <summary>
        /// 红黑单
        /// </summary>
        public EnumOrderLevel Level { get; set; }

        /// <summary>
        /// 单程往返
        /// </summary>
        public EnumOrderFlightTripType Type { get; set; }

        /// <summary>
        /// 因公因私
        /// </summary>
        public EnumTravelMode TravelMode { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public EnumOrderPaymentType PaymentType { get; set; }

        /// <summary>
        /// 下单方式
        /// </summary>
        public EnumOrderChannel Channel { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public EnumOrderState State { get; set; }
        #endregion

        #region 关联
        /// <summary>
        /// The client that placed the order; kept as a bare ID, with the client's code and name
        /// carried separately in NumberExtended.
        /// </summary>
        public Guid ClientId { get; set; }
        /// <summary>
        /// Null when no issuing party is assigned; NumberExtended.OwnerCode and OwnerName are
        /// likewise nullable for the same case.
        /// </summary>
        public Guid? OwnerId { get; set; }

        /// <summary>
        /// 客户订单号码组
        /// </summary>
        public ClientOrderNumberExtend NumberExtended { get; set; }

        /// <summary>
        /// 客户订单联系扩展
        /// </summary>
        public ClientOrderContactExtend ContactExtended { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public ClientOrderExtend Extended { get; set; }
        #endregion

        /// <summary>
        /// A single payment against the order; an order may hold several, so Payments is a list and
        /// amounts are per payment, not running totals.
        /// </summary>
        public class DtoClientOrderPayment
        {
            /// <summary>
            /// Identifies this payment record, separate from Number, which is the payment document
            /// number.
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 名称
            /// </summary>
            public string Name { get; set; } = "";

            /// <summary>
            /// 支付单号
            /// </summary>
            public string Number { get; set; } = "";

            /// <summary>
            /// 金额
            /// </summary>
            public decimal Amount { get; set; }

            /// <summary>
            /// 支付时间
            /// </summary>
            public DateTimeOffset PayTime { get; set; }
        }

        /// <summary>
        /// One flight leg of the order. For a change or refund the new trip keeps the original
        /// trip's Key, so Id changes while Key links the versions.
        /// </summary>
        public class DtoClientOrderFlightTrip
        {
            /// <summary>
            /// Unique per trip record; use Key, not Id, to match a changed or refunded trip with
            /// the one it replaces.
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 改期、退票的场合，关联原始行程。
            /// </summary>
            public Guid Key { get; set; }

            /// <summary>
            /// 起始机场代码
            /// </summary>
            public string DepartureAirport { get; set; } = "";

            /// <summary>
            /// 到达机场代码
            /// </summary>
            public string ArrivalAirport { get; set; } = "";

            /// <summary>
            /// 航班号
            /// </summary>
            public string? FlightNumber { get; set; }

            /// <summary>
            /// 出发时间
            /// </summary>
            public DateTime DepartureTime { get; set; }

            /// <summary>
            /// 到达时间
            /// </summary>
            public DateTime ArrivalTime { get; set; }

            /// <summary>
            /// 承运商
            /// </summary>
            public string? Carrier { get; set; }

            /// <summary>
            /// 舱位等级
            /// </summary>
            public EnumCabinLevel CabinLevel { get; set; }

            /// <summary>
            /// 往返、去程、返程
            /// </summary>
            public EnumOrderFlightTripType Type { get; set; }

            /// <summary>
            /// 出发时间，机场所在时间
            /// </summary>
            public DateTimeOffset LocalDepartureTime { get; set; }

            /// <summary>
            /// 到达时间，机场所在时间
            /// </summary>
            public DateTimeOffset LocalArrivalTime { get; set; }

            /// <summary>
            /// 扩展组
            /// </summary>
            public ClientFlightTripExtend Extended { get; set; }

            /// <summary>
            /// 运价返回
            /// </summary>
            public ClientFlightTripFareExtend FareExtended { get; set; }

            /// <summary>
            /// 最低运价返回
            /// </summary>
            public ClientFlightTripLowestFareExtend LowestFareExtended { get; set; }

            /// <summary>
            /// 1.0遗留下来，后续观察是否要调整
            /// </summary>
            [JsonIgnore]
            public bool ruleBottomSheet { get; set; }

            /// <summary>
            /// Display and routing details of a trip. Several string properties have no
            /// initializer, so after deserializing a payload that omits them they stay null even
            /// though not marked nullable.
            /// </summary>
            public class ClientFlightTripExtend
            {
                /// <summary>
                /// 航线公里数（过渡字段）
                /// </summary>
                public uint Tpm { get; set; }

                /// <summary>
                /// 时长，分钟
                /// </summary>
                public int Duration { get; set; }

                /// <summary>
                /// 飞机型号
                /// </summary>
                public string AircraftModel { get; set; }

                /// <summary>
                /// 飞机型号描述
                /// </summary>
                public string AircraftModelDesc { get; set; }

                /// <summary>
                /// 承运商名称
                /// </summary>
                public string CarrierName { get; set; }

                /// <summary>
                /// 共享航班号
                /// </summary>
                public string? CodeShareNumber { get; set; }

                /// <summary>
                /// 基准舱位
                /// </summary>
                public string? BasicCabin { get; set; }

                /// <summary>
                /// 显示用舱位代码
                /// </summary>
                public string? ShowCabinCode { get; set; }

                /// <summary>
                /// 起飞机场名称
                /// </summary>
                public string DepartureAirportName { get; set; }

                /// <summary>
                /// 起飞城市名称
                /// </summary>
                public string DepartureCityName { get; set; }

                /// <summary>
                /// 起飞机场航站楼
                /// </summary>
                public string DepartureTerminal { get; set; }

                /// <summary>
                /// 起飞国家代码
                /// </summary>
                public string DepartureCountry { get; set; }

                /// <summary>
                /// 起飞机场国家名称
                /// </summary>
                public string DepartureCountryName { get; set; }

                /// <summary>
                /// 到达机场名称
                /// </summary>
                public string ArrivalAirportName { get; set; }

                /// <summary>
                /// 到达城市名称
                /// </summary>
                public string ArrivalCityName { get; set; }

                /// <summary>
                /// 到达机场航站楼
                /// </summary>
                public string ArrivalTerminal { get; set; }

                /// <summary>
                /// 到达国家代码
                /// </summary>
                public string ArrivalCountry { get; set; }

                /// <summary>
                /// 到达机场国家名称
                /// </summary>
                public string ArrivalCountryName { get; set; }

                /// <summary>
                /// 国内段
                /// </summary>
                public bool IsDomesticSegment { get; set; }

                /// <summary>
                /// 是否同一机场泊位
                /// </summary>
                public bool? IsSameTransitAirport { get; set; }

                /// <summary>
                /// 是否同一机场航站楼
                /// </summary>
                public bool? IsSameTransitTerminal { get; set; }

                /// <summary>
                /// 中转时长
                /// </summary>
                public int TransitDuration { get; set; }

                /// <summary>
                /// 航班分段集合
                /// </summary>
                public IList<DtoFlightTripStopover> Stopovers { get; set; }

                /// <summary>
                /// 餐食描述
                /// </summary>
                public string MealName { get; set; } = "";

                /// <summary>
                /// 飞行时长显示
                /// </summary>
                public string DurationName { get; set; } = "";

                /// <summary>
                /// 舱位等级
                /// </summary>
                public string CabinLevelName { get; set; } = "";

                /// <summary>
                /// 承运航空公司
                /// </summary>
                public string AirlineName { get; set; } = "";

                /// <summary>
                /// 中转时长显示
                /// </summary>
                public string TransitDurationName { get; set; } = "";
            }

            /// <summary>
            /// Fare returned for the trip. The refund and reissue policies are jagged arrays that
            /// are null unless the payload supplies them; callers must check before indexing.
            /// </summary>
            public class ClientFlightTripFareExtend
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
                /// 退票政策
                /// </summary>
                public string[][] RefundMatrix { get; set; }

                /// <summary>
                /// 改签政策 
                /// </summary>
                public string[][] ReissueMatrix { get; set; }
            }

            /// <summary>
            /// Lowest fare found for the trip, compared against the booked fare; the Current pair
            /// and the plain pair are both decimals, so compare them directly without rounding.
            /// </summary>
            public class ClientFlightTripLowestFareExtend
            {
                /// <summary>
                /// Amount side of the first pair; read together with CurrentDiscount.
                /// </summary>
                public decimal CurrentAmount { get; set; }

                /// <summary>
                /// Discount side of the first pair, in the same units as Discount below.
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

            /// <summary>
            /// 航班分段
            /// </summary>
            public class DtoFlightTripStopover
            {
                /// <summary>
                /// 航段顺序
                /// </summary>
                public int Rph { get; set; }

                /// <summary>
                /// 经停国家
                /// </summary>
                public string StopCountry { get; set; }

                /// <summary>
                /// 经停国家名称
                /// </summary>
                public string StopCountryName { get; set; }

                /// <summary>
                /// 经停城市
                /// </summary>
                public string StopCity { get; set; } = "";

                /// <summary>
                /// 经停城市名称
                /// </summary>
                public string StopCityName { get; set; }

                /// <summary>
                /// 经停时长
                /// </summary>
                public int StopTime { get; set; }

                /// <summary>
                /// 经停时长展示
                /// </summary>
                public string StopTimeName { get; set; }
            }
        }

        /// <summary>
        /// A fee line of the order. Key ties the fee to a business record; for flight orders it is
        /// the trip detail ID, so several fees can share one Key.
        /// </summary>
        public class DtoClientOrderFee
        {
            /// <summary>
            /// Unique per fee line; Key, not Id, groups fees by trip.
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 目标业务单据关联键
            /// 机票类型下，目标为机票行程明细ID
            /// </summary>
            public Guid Key { get; set; }

            /// <summary>
            /// 费用标记
            /// 表示费用的具体用途或标识，用于分类或区分不同类型的费用。
            /// 例如：“基本运费”、“服务费”、“保险费”、“附加服务费”等。
            /// </summary>
            public string Tag { get; set; } = "";

            /// <summary>
            /// 费用日期
            /// </summary>
            public DateOnly FeeDate { get; set; }

            /// <summary>
            /// 名称
            /// </summary>
            public string Name { get; set; } = "";

            /// <summary>
            /// 费用类型
            /// </summary>
            public EnumOrderFeeType FeeType { get; set; }

            /// <summary>
            /// 金额
            /// </summary>
            public decimal Amount { get; set; }

            /// <summary>
            /// Fee breakdown; fuel, tax and service fee are nullable, so a missing part stays null
            /// rather than reading as zero.
            /// </summary>
            public ClientFeeExtend Extended { get; set; }

            /// <summary>
            /// Optional parts of a fee. A null value means the part was not given; sum with null
            /// checks, not by treating null as 0.
            /// </summary>
            public class ClientFeeExtend
            {
                /// <summary>
                /// 燃油费
                /// </summary>
                public decimal? FuelFee { get; set; }

                /// <summary>
                /// 税费
                /// </summary>
                public decimal? Tax { get; set; }

                /// <summary>
                /// 差旅服务费
                /// 差旅服务费是企业支付给差旅服务（一般指机票服务）提供商提供服务的费用
                /// </summary>
                public decimal? Rate { get; set; }

                /// <summary>
                /// 报销时参考此字段确认的支付类型
                /// </summary>
                public EnumOrderPaymentType? PaymentType { get; set; }
            }

        }

        /// <summary>
        /// 客户订单扩展关键信息
        /// </summary>
        public class ClientOrderExtend
        {
        }

        /// <summary>
        /// 客户订单联系扩展
        /// </summary>
        public class ClientOrderContactExtend
        {
            /// <summary>
            /// 联系人
            /// </summary>
            public string Name { get; set; } = "";

            /// <summary>
            /// 手机号
            /// </summary>
            public string Mobile { get; set; } = "";

            /// <summary>
            /// 邮箱
            /// </summary>
            public string Email { get; set; } = "";
        }

        /// <summary>
        /// 客户订单号码组
        /// </summary>
        public class ClientOrderNumberExtend
        {
            #region 发单方编码
            /// <summary>
            /// 发单方编码
            /// </summary>
            public string ClientCode { get; set; } = "";

            /// <summary>
            /// 发单方名称
            /// </summary>
            public string ClientName { get; set; } = "";

            /// <summary>
            /// 出票方编码
            /// 这里的订单时客户服务渠道
            /// </summary>
            public string? OwnerCode { get; set; }

            /// <summary>
            /// 出票方名称
            /// 这里的订单时客户服务渠道
            /// </summary>
            public string? OwnerName { get; set; }

            /// <summary>
            /// 外部订单号
            /// </summary>
            public string? ExternalNo { get; set; }

            /// <summary>
            /// 关联订单ID
            /// </summary>
            public Guid? LinkOrderId { get; set; }

            /// <summary>
            /// 发单方订单人所属部门ID
            /// 发单方订单时有效
            /// </summary>
            public Guid? UserOrganizationId { get; set; }

            #endregion
        }

        /// <summary>
        /// 客户订单乘机人
        /// </summary>
        public class DtoClientOrderPassenger
        {
            /// <summary>
            /// 客户订单使用的乘机人
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 姓名
            /// </summary>
            public string Name { get; set; } = "";

            /// <summary>
            /// 花名
            /// 昵称，简称、花名
            /// </summary>
            public string Nickname { get; set; } = "";

            /// <summary>
            /// 乘机人类型
            /// </summary>
            public EnumPassengerType PassengerType { get; set; }

            /// <summary>
            /// 证件类型
            /// </summary>
            public EnumIDType IDType { get; set; }

            /// <summary>
            /// 证件号码
            /// </summary>
            public string IDNumber { get; set; } = "";

            /// <summary>
            /// 性别
            /// </summary>
            public EnumGenderType Gender { get; set; }

            /// <summary>
            /// 联系方式
            /// </summary>
            public string Mobile { get; set; } = "";

            /// <summary>
            /// 邮箱
            /// </summary>
            public string? Email { get; set; }

            /// <summary>
            /// 乘机人身份
            /// </summary>
            public ClientPassengerIdentity Identity { get; set; }

            /// <summary>
            /// 乘机人身份
            /// </summary>
            public class ClientPassengerIdentity
            {

                /// <summary>
                /// 姓
                /// </summary>
                public string Surname { get; set; } = "";

                /// <summary>
                /// 名
                /// </summary>
                public string GivenName { get; set; } = "";

                /// <summary>
                /// 中间名
                /// </summary>
                public string? MiddleName { get; set; }

                /// <summary>
                /// 出生日期
                /// </summary>
                public DateOnly BirthDate { get; set; }

                /// <summary>
                /// 国籍
                /// </summary>
                public string? Nationality { get; set; }

                /// <summary>
                /// 证件发行国家
                /// </summary>
                public string? IssuingCountry { get; set; }

                /// <summary>
                /// 证件到期日期
                /// </summary>
                public DateOnly? ExpireDate { get; set; }

            }
        }

        /// <summary>
        /// 客户产品线下单信息
        /// 用于描述差旅信息
        /// </summary>
        public class DtoClientOrderTravel
        {
            /// <summary>
            /// ID
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 关联键
            /// </summary>
            public Guid Key { get; set; }

            /// <summary>
            /// 用途类型
            /// </summary>
            public EnumOrderType OrderType { get; set; }

            /// <summary>
            /// 行程用户
            /// </summary>
            public Guid? UserId { get; set; }

            /// <summary>
            /// 审批
            /// </summary>
            public Guid? ApprovalId { get; set; }

            /// <summary>
            /// 成本中心
            /// </summary>
            public Guid? CostCenterId { get; set; }

            /// <summary>
            /// 公司
            /// </summary>
            public Guid? CompanyId { get; set; }

            /// <summary>
            /// 部门
            /// </summary>
            public Guid? DepartmentId { get; set; }

            /// <summary>
            /// 结算主体
            /// </summary>
            public Guid? SettlementId { get; set; }

            /// <summary>
            /// 差旅扩展
            /// </summary>
            public ClientTravelExtend? Extended { get; set; }

            /// <summary>
            /// 差旅备注
            /// </summary>
            public string Remark { get; set; } = "";

            /// <summary>
            /// 客户领域的差旅扩展字段
            /// </summary>
            public class ClientTravelExtend
            {
                #region 员工所属部门 

                /// <summary>
                /// 员工所属部门ID
                /// </summary>
                public Guid? UserOrganizationId { get; set; }

                #endregion

                #region 企业

                /// <summary>
                /// 员工编号
                /// </summary>
                public string? StaffNumber { get; set; }

                #endregion

                #region 审批                    

                /// <summary>
                /// 审批单号
                /// </summary>
                public string? ApprovalNo { get; set; }

                #endregion

                #region 成本中心

                /// <summary>
                /// 成本中心编码
                /// </summary>
                public string? CostCenterCode { get; set; }

                /// <summary>
                /// 成本中心名称
                /// </summary>
                public string? CostCenterName { get; set; }

                #endregion

                #region 结算主体

                /// <summary>
                /// 公司编码
                /// </summary>
                public string? CompanyCode { get; set; }

                /// <summary>
                /// 公司名称
                /// </summary>
                public string? CompanyName { get; set; }

                /// <summary>
                /// 部门编码
                /// </summary>
                public string? DepartmentCode { get; set; }

                /// <summary>
                /// 部门名称
                /// </summary>
                public string? DepartmentName { get; set; }

                /// <summary>
                /// 结算主体编码
                /// </summary>
                public string? SettlementCode { get; set; }

                /// <summary>
                /// 结算主体名称
                /// </summary>
                public string? SettlementName { get; set; }

                #endregion

                #region 项目

                /// <summary>
                /// 项目编码
                /// </summary>
                public string? ProjectNo { get; set; }

                /// <summary>
                /// 项目名称
                /// </summary>
                public string? ProjectName { get; set; }

                #endregion

                /// <summary>
                /// 费用类型
                /// </summary>
                public string? ExpenseCategory { get; set; }

                /// <summary>
                /// 违背差旅政策的类型
                /// </summary>
                public string? ViolationPolicy { get; set; }

                /// <summary>
                /// 违背差旅政策原因
                /// </summary>
                public string? ViolationReason { get; set; }
            }
        }

        /// <summary>
        /// 客户产品线下单信息
        /// 用于描述机票
        /// </summary>
        public class DtoClientOrderFlightTicket : DtoClientOrderProductBase
        {
            /// <summary>
            /// 关联键
            /// </summary>
            public Guid Key { get; set; }

            /// <summary>
            /// 客户机票编号
            /// </summary>
            public string? TicketNo { get; set; }

            /// <summary>
            /// 客户机票出票时间
            /// </summary>
            public DateTimeOffset? IssueTime { get; set; }

            /// <summary>
            /// 改签时间
            /// 改签执行的时间
            /// </summary>
            public DateTimeOffset? ExchangeTime { get; set; }

            /// <summary>
            /// 退票时间
            /// 退票执行的时间
            /// </summary>
            public DateTimeOffset? RefundTime { get; set; }

            /// <summary>
            /// 机票状态
            /// </summary>
            public EnumOrderFlightTicketState State { get; set; }

            /// <summary>
            /// 机票申请
            /// 最近的关联申请
            /// </summary>
            public Guid? FlightTicketApplyId { get; set; }

            /// <summary>
            /// 扩展
            /// </summary>
            public ClientFlightTicketExtend Extended { get; set; }

            /// <summary>
            /// 客户领域的机票扩展字段
            /// </summary>
            public class ClientFlightTicketExtend
            {

                /// <summary>
                /// 是否附属单
                /// </summary>
                public bool IsAuxiliary { get; set; }

                /// <summary>
                /// 联票ID
                /// </summary>
                public Guid? ConjunctiveTicketId { get; set; }

                /// <summary>
                /// 联票号
                /// </summary>
                public string? ConjunctiveTicketNo { get; set; }

                /// <summary>
                /// 金额
                /// </summary>
                public decimal Amount { get; set; }

                /// <summary>
                /// 仓位等级
                /// </summary>
                public EnumCabinLevel CabinLevel { get; set; }

                /// <summary>
                /// 客票票面价
                /// 表示客票公布运价，除了优惠、折扣、协议以后的金额。
                /// </summary>
                public decimal YFare { get; set; }
                

                /// <summary>
                /// 客票基础运价
                /// </summary>
                public decimal BasicFare { get; set; }

                /// <summary>
                /// 各行程最低
                /// </summary>
                public decimal TripLowestAmount { get; set; }

                /// <summary>
                /// 含往返行程的当日最低机票价格
                /// </summary>
                public decimal DayLowestAmount { get; set; }

                /// <summary>
                /// 折扣
                /// </summary>
                public decimal Discount { get; set; }

                /// <summary>
                /// 首个航段出发日期
                /// </summary>
                public DateOnly FirstDepartureDate { get; set; }

                /// <summary>
                /// 首个航段出发时间
                /// </summary>
                public TimeOnly FirstDepartureTime { get; set; }

                /// <summary>
                /// 运价基础代码
                /// </summary>
                public string FareBasisCode { get; set; } = "";

                /// <summary>
                /// 改签关联的原机票ID
                /// </summary>
                public Guid? OriginalTicketId { get; set; }

                /// <summary>
                /// 改签关联的原机票号
                /// </summary>
                public string? OriginalTicketNo { get; set; }

                /// <summary>
                /// 出票时限
                /// </summary>
                public DateTimeOffset? HoldTime { get; set; }

                /// <summary>
                /// 行程单打印时间
                /// </summary>
                public DateTimeOffset? ReceiptPrintTime { get; set; }
            }
        }

        /// <summary>
        /// 客户产品基础信息
        /// </summary>
        public class DtoClientOrderProductBase
        {
            /// <summary>
            /// ID
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 客户乘机人ID
            /// </summary>
            public Guid PassengerId { get; set; }

            /// <summary>
            /// 差旅信息ID
            /// </summary>
            public Guid TravelId { get; set; }
            /// <summary>
            /// 范围
            /// </summary>
            public EnumOrderScope Scope { get; set; }
            /// <summary>
            /// 预订时间
            /// </summary>
            public DateTimeOffset? BookTime { get; set; }
        }

    }
}
