using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// 对每个元素执行 action（List&lt;T&gt; 自带的 ForEach 优先；本方法用于 IList、IEnumerable）
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
