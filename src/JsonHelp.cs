/*
 * Converts between DataTable or list data and hand-built JSON text, and joins "key,value" strings
 * into JSON members. The writers emit every value as a JSON string run through escapeJson.
 * JsonToDataTable reads the single-array shape that the named writers produce and passes each
 * value back through unescapeJson, so the two helpers must stay inverse of each other. Output is
 * assembled with StringBuilder and string concatenation, and parsing relies on regular expressions
 * over the raw text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
namespace dbhelp
{
    public static class JsonHelp
    {
        /// <summary>
        /// 将Datatable转换成Json的方法
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DataTableToJson(string jsonName, DataTable dt)
        {
            // Produces {"jsonName":[{"col":"val",...},...]} with one object per row and members in
            // column order; an empty table gives {"jsonName":[]}. Each cell is written through
            // ToString as a string, so a DBNull cell gives "" and the number 5 gives "5".
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("{\"" + jsonName + "\":[");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    jsonString.Append("{");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        jsonString.Append("\"" + dt.Columns[j].ColumnName + "\":" + "\"" + escapeJson(dt.Rows[i][j].ToString()) + "\"");
                        if (j < dt.Columns.Count - 1)
                        {
                            jsonString.Append(",");
                        }
                    }
                    jsonString.Append("}");
                    if (i < dt.Rows.Count - 1)
                    {
                        jsonString.Append(",");
                    }
                }
            }
            jsonString.Append("]}");
            return jsonString.ToString();
        }
        /// <summary>
        /// 将Datatable转换成Json的方法
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DataTableToJson(DataTable dt)
        {
            // Walks rows and columns the same way as the named overload but returns only the bare
            // array, which is [] for an empty table.
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("[");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    jsonString.Append("{");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        jsonString.Append("\"" + dt.Columns[j].ColumnName + "\":" + "\"" + escapeJson(dt.Rows[i][j].ToString()) + "\"");
                        if (j < dt.Columns.Count - 1)
                        {
                            jsonString.Append(",");
                        }
                    }
                    jsonString.Append("}");
                    if (i < dt.Rows.Count - 1)
                    {
                        jsonString.Append(",");
                    }
                }
            }
            jsonString.Append("]");
            return jsonString.ToString();
        }
        /// <summary>
        /// 将list转换成Json的方法
        /// </summary>
        /// <param name="IL"></param>
        /// <returns></returns>
        public static string ListToJson<T>(string jsonName, IList<T> IL)
        {
            // Member names come from the public properties of T, taken from a new instance for
            // each item, so T needs a public parameterless constructor or Activator.CreateInstance
            // throws. Values go through Convert.ToString, so a null property is written as "".
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("{\"" + jsonName + "\":[");
            if (IL.Count > 0)
            {
                for (int i = 0; i < IL.Count; i++)
                {
                    T obj = Activator.CreateInstance<T>();
                    Type type = obj.GetType();
                    PropertyInfo[] pis = type.GetProperties();
                    jsonString.Append("{");
                    for (int j = 0; j < pis.Length; j++)
                    {
                        jsonString.Append("\"" + pis[j].Name + "\":" + "\"" +
                            escapeJson(Convert.ToString(pis[j].GetValue(IL[i], null))) + "\"");

                        if (j < pis.Length - 1)
                        {
                            jsonString.Append(",");
                        }
                    }
                    jsonString.Append("}");
                    if (i < IL.Count - 1)
                    {
                        jsonString.Append(",");
                    }
                }
            }
            jsonString.Append("]}");
            return jsonString.ToString();
        }
        /// <summary>
        /// Reads text such as {"t":[{"a":"1","b":"x,y"}]}: the name before :[ becomes TableName and
        /// the column names come from the first object only. Every column holds strings. When the
        /// array contains no object, no table is created and null is returned.
        /// </summary>
        public static DataTable JsonToDataTable(string strJson)
        {
            Regex reg = new Regex("(?<={)[^:]+(?=:\\[)", RegexOptions.IgnoreCase);
            string strName = reg.Match(strJson).Value.Trim().Trim('"');
            DataTable tb = null;

            // Only the text between the first [ and the next ] is kept, which leaves
            // {"a":"1","b":"x,y"} in the example. If there is no [ or ], the second Substring gets
            // length -1 and throws ArgumentOutOfRangeException.
            strJson = strJson.Substring(strJson.IndexOf("[") + 1);
            strJson = strJson.Substring(0, strJson.IndexOf("]"));
            //取出一行数据，为表赋值   
            reg = new Regex(@"(?<={)[^}]+(?=})");
            MatchCollection mc = reg.Matches(strJson);

            for (int i = 0; i < mc.Count; i++)
            {
                // The split accepts a comma only when an even number of unescaped quotes follows
                // it to the end. In "a":"1","b":"x,y" the comma before "b" has four quotes after
                // it and splits, while the comma inside "x,y" has one and stays, so the result is
                // two cells.
                string strRow = mc[i].Value;
                //只在引号外的逗号处分列
                string[] strRows = Regex.Split(strRow, @",(?=(?:(?:[^""\\]|\\.)*""(?:[^""\\]|\\.)*"")*(?:[^""\\]|\\.)*$)");
                //创建表   
                if (tb == null)
                {
                    tb = new DataTable();
                    tb.TableName = strName;
                    foreach (string str in strRows)
                    {
                        DataColumn dc = new DataColumn();
                        string[] strCell = str.Split(new char[] { ':' }, 2);
                        dc.ColumnName = strCell[0].Trim().Trim('"');
                        tb.Columns.Add(dc);
                    }
                    tb.AcceptChanges();
                }

                // Cells are stored by position, so later objects must list their members in the
                // first object's order and have no more members than it, or dr[r] throws.
                DataRow dr = tb.NewRow();
                for (int r = 0; r < strRows.Length; r++)
                {
                    // On the right of the first colon, full-width commas and colons become ASCII
                    // ones, one pair of surrounding quotes is removed, and then escapes are
                    // undone, so "x,y" becomes x,y.
                    dr[r] = unescapeJson(Regex.Replace(strRows[r].Split(new char[] { ':' }, 2)[1].Trim().Replace("，", ",").Replace("：", ":"), "^\"(.*)\"$", "$1", RegexOptions.Singleline));
                }
                tb.Rows.Add(dr);
                tb.AcceptChanges();
            }
            return tb;
        }
        /// <summary>
        /// 将list转换为逗号分隔成字符串
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static string toJson_douhaofenge(List<string> lst)
        {
            // Each entry is split on commas: the first piece is the name and only the second piece
            // is the value. So "k,a,b" gives "k":"a", and an entry with no comma throws
            // IndexOutOfRangeException. Members are joined without braces, and an empty list
            // returns "".
            string sJson = "";
            for (int i = 0; i < lst.Count; i++)
            {
                sJson += ",\"" + lst[i].Split(',')[0] + "\":\"" + escapeJson(lst[i].Split(',')[1]) + "\"";
            }
            if (sJson.Length > 0) sJson = sJson.Substring(1);
            return sJson;
        }
        /// <summary>
        /// 转义json字符串值中的引号、反斜杠和控制字符
        /// </summary>
        internal static string escapeJson(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u" + ((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 还原json字符串值中的转义字符,不认识的保持原样
        /// </summary>
        internal static string unescapeJson(string s)
        {
            return Regex.Replace(s, @"\\(u[0-9a-fA-F]{4}|[""\\/bfnrt])", m =>
            {
                string e = m.Groups[1].Value;
                if (e.Length == 5) return ((char)Convert.ToInt32(e.Substring(1), 16)).ToString();
                int k = "bfnrt".IndexOf(e);
                // The index into "bfnrt" picks the character at the same position in the
                // control-character string, so t gives index 4, which is a tab.
                return k >= 0 ? "\b\f\n\r\t".Substring(k, 1) : e;
            });
        }

    }
}
