/*
 * Works with hierarchical category codes whose structure is a list of segment widths, where each
 * level appends one segment. getClassCodeDefine reads the structure from the database.
 * getClassCodeGrade and isRightCode walk the running total of widths to find where a code's length
 * ends a level, and getSubCode uses both to cut a code back to its parent. Apart from
 * getClassCodeGradeV2, the structure is a string of single digits.
 */
using System;

namespace dbhelp
{
    public static class helpClassCode
    {
        /// <summary>
        /// 返回系统里面的分类编码层级规则
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static String getClassCodeDefine(String dbname, String sid)
        {
            // Quotes in sid are doubled to keep it one SQL string literal. TrimEnd removes
            // trailing white space so it cannot reach the digit-by-digit parsers as extra
            // segments.
            string sql = "select cvalue from sys_classtype where iid='" + (sid ?? "").Replace("'", "''") + "'";
            string cvalue = help_sql.GetValue(dbname, sql);
            return cvalue.TrimEnd();

        }
        //根据类编码结构得该编码是第几层的(返回1、2、3 等),与10、2、2 这样(未用
        public static int getClassCodeGrade(string code, string codeType)
        {
            // Each character is one width. With "422" the running ends are 4, 6 and 8, so a
            // 6-character code is level 2. A length that ends no segment returns 1, the same as
            // the first level.
            int codeGrade = 1;
            int m_Length = code.Length;
            char[] ctypes = codeType.ToCharArray();
            int t = 0;
            for (int i = 0; i < ctypes.Length; i++)
            {

                if (m_Length == t + sString.toInt(ctypes[i] + ""))
                {
                    return codeGrade + i;
                }
                t += sString.toInt(ctypes[i] + "");
            }
            return codeGrade;
        }
        //根据类编码结构得该编码是第几层的(返回1、2、3 等),与10、2、2、2 这样
        public static int getClassCodeGradeV2(string code, string codeType)
        {
            // Walks the same way over comma-separated widths, so one width may have several
            // digits; with "10,2,2" a 12-character code is level 2.
            int codeGrade = 1;
            int m_Length = code.Length;
            string[] ctypes = codeType.Split(',');
            int t = 0;
            for (int i = 0; i < ctypes.Length; i++)
            {

                if (m_Length == t + sString.toInt(ctypes[i]))
                {
                    return codeGrade + i;
                }
                t += sString.toInt(ctypes[i]);
            }
            return codeGrade;
        }
        /// <summary>
        /// 返回该级的上一级，就是父级的编码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="codeType"></param>
        /// <returns></returns>
        public static string getSubCode(string code, string codeType)
        {
            char[] CTypes;
            CTypes = codeType.ToCharArray();
            if (!isRightCode(code, codeType)) return ""; else
            {
                int m_Length = 0;
                int codeGrade = helpClassCode.getClassCodeGrade(code, codeType);
                // Adds widths up to the level before the code's own and returns the prefix once
                // the next width completes the code. With "422" and a 6-character code it returns
                // the first 4 characters. A first-level code skips the loop and gets "".
                for (int i = 0; i < codeGrade - 1; i++)
                {
                    m_Length += sString.toInt(CTypes[i] + "");
                    if (m_Length + sString.toInt(CTypes[i + 1] + "") == code.Length)
                    {
                        return code.Substring(0, m_Length);
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// 判断编码是否符合规定的规则  
        /// </summary>
        /// <param name="code">编码</param>
        /// <param name="codeType">结构</param>
        /// <returns></returns>
        public static bool isRightCode(string code, string codeType)
        {
            code = code.Trim();
            if (code == "") return false; else
            {
                char[] CTypes;
                CTypes = codeType.ToCharArray();
                int m_Length = 0;
                // Returns true only when the trimmed length equals one of the running ends, such
                // as 4, 6 or 8 for "422". An empty or blank code is false.
                for (int i = 0; i < CTypes.Length; i++)
                {

                    m_Length += sString.toInt(CTypes[i] + "");
                    if (m_Length == code.Length)
                    {

                        return true;
                    }
                }
                return false;
            }
        }
    }
}
