/*
 * Appends the text plus CR LF to the file, which File.AppendAllText creates if it is missing, and
 * swallows any exception, so a failed write is lost without notice.
 */
using System;
using System.IO;

namespace dbhelp
{
    /// <summary>
    /// 文件读写
    /// </summary>
    public static class filehelp
    {
        /// <summary>
        /// 追加写入文本文件,写不进去时不抛出异常
        /// </summary>
        public static void txtWrite(string text, string path)
        {
            try
            {
                File.AppendAllText(path, text + "\r\n");
            }
            catch (Exception)
            {
            }
        }
    }
}
