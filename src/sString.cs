/*
 * Converts strings and objects to int, decimal, bool, DateTime and string, mostly by handing the
 * text on to typeTool.
 */
using System;

namespace dbhelp
{
    /// <summary>
    /// 字符串与常用类型之间的转换
    /// </summary>
    public static class sString
    {
        /// <summary>
        /// 转Int,出错返回0
        /// </summary>
        public static int toInt(string p)
        {
            return typeTool.toIntOrZero(p);
        }
        /// <summary>
        /// 转Decimal,出错返回0
        /// </summary>
        public static decimal toDecimal(object p)
        {
            // Convert.ToString turns null into an empty string and any other object into its text
            // before parsing.
            return typeTool.toDemcailOrZero(Convert.ToString(p));
        }
        /// <summary>
        /// "True"/"False" 或数字(非0为真)转bool,其它返回false
        /// </summary>
        public static bool toBoolen(string p)
        {
            bool b;
            // Null counts as empty and the text is trimmed, so " True " gives true. Text that
            // bool.TryParse rejects goes, untrimmed, to toInt and is true when that gives anything
            // but 0, so "2" is true.
            if (bool.TryParse((p ?? "").Trim(), out b))
            {
                return b;
            }
            return toInt(p) != 0;
        }
        /// <summary>
        /// bool转"1"/"0"
        /// </summary>
        public static string BoolenToInt(bool b)
        {
            return b ? "1" : "0";
        }
        /// <summary>
        /// 转日期,格式不对时抛出异常
        /// </summary>
        public static DateTime toDateV2(string p)
        {
            // Convert.ToDateTime reads the text with the current culture and gives
            // DateTime.MinValue for null.
            return Convert.ToDateTime(p);
        }
        /// <summary>
        /// 转字符串,不会出错
        /// </summary>
        public static string toString(object p)
        {
            return typeTool.toString(p);
        }
    }
}
