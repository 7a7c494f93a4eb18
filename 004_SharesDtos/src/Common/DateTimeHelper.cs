/*
 * Computes an age in whole years from a birth date.
 */
using System;

namespace Common
{
    /// <summary>
    /// 日期帮助方法
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 周岁：从出生日期到今天（本地日期）的整年数，今年生日未到则减一；出生日期在今天之后时为负数
        /// </summary>
        public static int GetAge(DateOnly birthDate)
        {
            var today = DateOnly.FromDateTime(DateTime.Now);
            var age = today.Year - birthDate.Year;
            // When today minus the year difference falls before the birth date, this year's
            // birthday hasn't come yet.
            if (birthDate > today.AddYears(-age)) age--;
            return age;
        }
    }
}
