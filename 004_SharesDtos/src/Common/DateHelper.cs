/*
 * Turns a DayOfWeek into its short Chinese label for date displays.
 */
using System;

namespace Common
{
    /// <summary>
    /// 日期显示帮助
    /// </summary>
    public static class DateHelper
    {
        /// <summary>
        /// 星期的中文简称：周一 … 周日；可写作 DateHelper.ToChineseString(d) 或 d.ToChineseString()
        /// </summary>
        public static string ToChineseString(this DayOfWeek dayOfWeek)
        {
            // Sunday is the fallback arm, so any value outside Monday to Saturday, including an
            // out-of-range cast integer, also yields 周日.
            return dayOfWeek switch
            {
                DayOfWeek.Monday => "周一",
                DayOfWeek.Tuesday => "周二",
                DayOfWeek.Wednesday => "周三",
                DayOfWeek.Thursday => "周四",
                DayOfWeek.Friday => "周五",
                DayOfWeek.Saturday => "周六",
                _ => "周日"
            };
        }
    }
}
