using System.Collections.Generic;

namespace Commom
{
    /// <summary>
    /// 分页列表应答
    /// </summary>
    public class DtoPageList<T>
    {
        /// <summary>
        /// 本页数据
        /// </summary>
        public List<T> List { get; set; } = new List<T>();

        /// <summary>
        /// 总条数
        /// </summary>
        public int Total { get; set; }
    }
}
