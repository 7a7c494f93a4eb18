using System;
using System.Collections.Generic;

namespace Shares.Dtos
{
    /// <summary>
    /// 列表请求：页码从 1 开始
    /// </summary>
    public class DtoListReq
    {
        /// <summary>
        /// 页码，从 1 开始
        /// </summary>
        public int PageNum { get; set; } = 1;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKey { get; set; } = "";
    }
}
