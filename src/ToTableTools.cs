/*
 * Loads a comma-separated text file into a DataTable, taking the column names from the line at a
 * chosen zero-based index. Lines before that one are skipped and every later line becomes a row.
 * Cells keep the raw matched text, so quoted fields keep their quotes.
 */
using System.Text;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace dbhelp
{
    public static class ToTableTools
    {
        /// <summary>
        /// 指定行作为标题
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="nTitleRowIndex"></param>
        /// <returns></returns>
        public static DataTable csv2Table(string filePath, int nTitleRowIndex)
        {
            DataTable dt = new DataTable();
            //正则
            string strFormat = "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)";
            using StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default, false);
            int j = 0;
            int n = 0;
            sr.Peek(); //检查读取的字符
            while (sr.Peek() > 0)//只要读取到文本的末尾
            {
                // n counts lines from 1, so with nTitleRowIndex 1 the first line is skipped, the
                // second supplies the columns, and lines from the third on become rows.
                n += 1;
                string str = sr.ReadLine(); //一行一行读取数据

                //标题行
                if (n >= nTitleRowIndex + 1)
                {
                    if (n == nTitleRowIndex + 1)
                    {
                        MatchCollection mcc = Regex.Matches(str, strFormat);
                        foreach (Match mstr in mcc)
                        {
                            dt.Columns.Add(mstr.Value);
                        }
                    }
                    else
                    {
                        MatchCollection mcc = Regex.Matches(str, strFormat);
                        j = 0;
                        DataRow newrow = dt.NewRow();
                        foreach (Match mstr in mcc)
                        {
                            // Cells fill columns by position, so a line with more cells than the
                            // title line throws.
                            newrow[j] = mstr.Value;
                            j = j + 1;
                        }
                        dt.Rows.Add(newrow);
                    }
                }
            }
            return dt;

        }
    }
}
