/*
 * Converts DataTable rows into lists of c_value_Text and joins such lists into comma-separated
 * strings. It also turns a tree of c_object_Text items into nested JSON objects, escaping leaf
 * values through JsonHelp.escapeJson.
 */
using System.Collections.Generic;
using System.Data;

namespace dbhelp
{
    public static class helpList
    {
        /// <summary>
        /// 返回值 list,value集合
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static string get_string_List_cValueText_Value(List<c_value_Text> lst)
        {
            // Adds a comma before every item and drops the first one; an empty list gives "".
            string v = "";
            foreach (var t in lst) v += ("," + t.Value);
            if (v.Length > 0) v = v.Substring(1);
            return v;
        }
        /// <summary>
        /// 返回值 list,Text集合
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static string get_string_List_cValueText_Text(List<c_value_Text> lst)
        {
            string v = "";
            foreach (var t in lst) v += ("," + t.Text);
            if (v.Length > 0) v = v.Substring(1);
            return v;
        }
        /// <summary>
        /// 返回值 List《cValueText》
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="idColName"></param>
        /// <param name="textColName"></param>
        /// <returns></returns>
        public static List<c_value_Text> get_List_cValueText(DataTable dt, string idColName, string textColName)
        {
            // Both columns are looked up by name in each row and read with ToString, so DBNull
            // becomes "" and an unknown column name throws.
            List<c_value_Text> lst = new List<c_value_Text>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                c_value_Text obj = new c_value_Text(dt.Rows[i][idColName].ToString(), dt.Rows[i][textColName].ToString());
                lst.Add(obj);
            }
            return lst;
        }
        /// <summary>
        /// c_object_Text--json
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static string getJson_from_c_object_text(List<c_object_Text> lst)
        {
            // Items whose _bc_object_List is false become "Id":"value", with the value taken from
            // _Value.ToString() and escaped. Otherwise _Value is cast to List<c_object_Text> and
            // written as a nested object by recursion. An empty list returns "" rather than {}.
            string json = "";
            if (lst.Count == 0) return "";
            for (int i = 0; i < lst.Count; i++)
            {
                if (!lst[i]._bc_object_List)
                {
                    json += ",\"" + lst[i].Id + "\":\"" + JsonHelp.escapeJson(lst[i]._Value.ToString()) + "\"";
                }
                else
                {
                    json += ",\"" + lst[i].Id + "\":" + getJson_from_c_object_text((List<c_object_Text>)lst[i]._Value);
                }

            }
            // Substring(1) drops the comma written before the first member.
            return "{" + json.Substring(1) + "}";
        }
    }
}
