/*
 * Holds a value and a display text, along with a maximum length that no code here reads, and joins
 * the values or texts of a list into one separated string. The join methods are instance methods
 * but use only their list argument, not the fields of the instance.
 */
using System.Collections.Generic;


namespace dbhelp
{
    public class c_value_Text
    {
        private string cValue = "";
        private string cText = "";
        /// <summary>
        /// Stays at 50 with the two-argument and parameterless constructors; only the
        /// three-argument constructor or the setter changes it.
        /// </summary>
        private int maxLength = 50;
        public c_value_Text(string _value, string _text)
        {
            cValue = _value;
            cText = _text;

        }
        public c_value_Text(string _value, string _text, int _maxlength)
        {
            cValue = _value;
            cText = _text;
            maxLength = _maxlength;

        }
        public c_value_Text()
        {
            cValue = "";
            cText = "";
        }
        public string Value
        {
            get { return cValue; }
            set { cValue = value; }
        }
        public string Text
        {
            get { return cText; }
            set { cText = value; }
        }
        /// <summary>
        /// 文字最大显示长度，未启用
        /// </summary>
        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }
        /// <summary>
        /// 返回值(text,text,text)
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public string get_ctext(List<c_value_Text> lst, string SepString)
        {
            // Each text is prefixed with the separator, and the first separator is cut off
            // afterwards. Texts a and b with "; " give "; a; b" and then "a; b". An empty list
            // gives "".
            string item_Text = "";
            for (int i = 0; i < lst.Count; i++)
            {
                item_Text += SepString + lst[i].Text;
            }
            if (item_Text.Length > 0) item_Text = item_Text.Substring(SepString.Length);
            return item_Text;
        }
        public string get_ctext(List<c_value_Text> lst)
        {
            return get_ctext(lst, ",");
        }
        /// <summary>
        /// 返回值(value,value,value)
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public string get_cValue(List<c_value_Text> lst, string SepString)
        {
            // Uses the same prefix-and-strip join as get_ctext, applied to Value.
            string c_value = "";
            for (int i = 0; i < lst.Count; i++)
            {
                c_value += SepString + lst[i].Value;
            }
            if (c_value.Length > 0) c_value = c_value.Substring(SepString.Length);
            return c_value;
        }
        public string get_cValue(List<c_value_Text> lst)
        {
            return get_cValue(lst, ",");
        }
    }
}
