using System;
using Shares.Dtos;
using Shares.Enums;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 出行人证件列表请求
    /// </summary>
    public class DtoOrderUserCredentialReq : DtoListReq
    {
        /// <summary>
        /// 因公因私；null 为不限
        /// </summary>
        public EnumTravelMode? TravelMode { get; set; }

        /// <summary>
        /// 出行人关联键
        /// </summary>
        public Guid? Key { get; set; }

        /// <summary>
        /// 证件ID
        /// </summary>
        public Guid? Id { get; set; }
    }
}
