/*
 * Validation and display helpers for strings. The two Chinese-character checks share one character
 * predicate. The resident ID check parses the embedded birth date through IsDate and verifies the
 * final check character. Masking hides the middle of values such as phone numbers. Every public
 * method accepts null and returns false or an empty string for it.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Common
{
    /// <summary>
    /// 字符串帮助方法；每个方法既可 StringHelper.X(s) 调用，也可 s.X() 调用。
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 是否为中文字符（CJK 统一汉字及扩展A区）
        /// </summary>
        private static bool IsCN(char c) => (c >= '\u4e00' && c <= '\u9fff') || (c >= '\u3400' && c <= '\u4dbf');

        /// <summary>
        /// 是否包含中文字符；null 或空串为 false
        /// </summary>
        public static bool IsContainsCN(this string? str)
        {
            return !string.IsNullOrEmpty(str) && str.Any(IsCN);
        }

        /// <summary>
        /// 是否全部为中文字符；null 或空串为 false
        /// </summary>
        public static bool IsAllCN(this string? str)
        {
            return !string.IsNullOrEmpty(str) && str.All(IsCN);
        }

        /// <summary>
        /// 中国居民身份证号校验：18 位（出生日期有效且校验位正确，末位可为 X/x）或 15 位旧号（全数字且出生日期有效）
        /// </summary>
        public static bool IdVerify(this string? idNumber)
        {
            if (string.IsNullOrWhiteSpace(idNumber)) return false;
            // Trimming first lets surrounding spaces pass the length checks; upper-casing lets a
            // final lowercase x match the X in checkCodes.
            var id = idNumber.Trim().ToUpperInvariant();
            if (id.Length == 15)
            {
                // A 15-digit number holds a two-digit year in the six characters from index 6, so
                // 19 is prefixed to form an eight-digit date.
                return id.All(char.IsAsciiDigit) && IsDate("19" + id.Substring(6, 6));
            }
            if (id.Length != 18) return false;
            if (!id.Take(17).All(char.IsAsciiDigit)) return false;
            if (!IsDate(id.Substring(6, 8))) return false;
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            const string checkCodes = "10X98765432";
            var sum = 0;
            for (var i = 0; i < 17; i++)
            {
                sum += (id[i] - '0') * weights[i];
            }
            // The weighted sum of the first 17 digits, taken modulo 11, picks the expected final
            // character from checkCodes.
            return id[17] == checkCodes[sum % 11];
        }

        private static bool IsDate(string yyyyMMdd)
        {
            return DateOnly.TryParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                && date <= DateOnly.FromDateTime(DateTime.Today);
        }

        /// <summary>
        /// 脱敏：7 位及以上保留前 3 位和后 4 位（如 138****5678），3 到 6 位保留首尾各 1 位，更短的全部替换为 *；null 返回空串
        /// </summary>
        public static string Masking(this string? str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            if (str.Length >= 7)
            {
                return str.Substring(0, 3) + new string('*', str.Length - 7) + str.Substring(str.Length - 4);
            }
            if (str.Length >= 3)
            {
                // Example: abcde keeps a and e with three stars between, giving a***e.
                return str[0] + new string('*', str.Length - 2) + str[^1];
            }
            return new string('*', str.Length);
        }
    }
}
