/*
 * Sends HTTP requests through HttpWebRequest for a desktop program: form POSTs that carry cookies
 * from call to call, GETs, a multipart upload of one image, and a file download that drives a
 * progress bar and a label. Only the instance Post uses the object's state. It reuses one
 * CookieContainer and refreshes CookiesString after each response, so calls on the same instance
 * continue one cookie session. The static methods keep nothing between calls, and the last two
 * wrap the framework's percent-encoding of URI data.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace dbhelp
{
    public class help_URL
    {
        #region 页面跳转方法
        #region Cookie
        /// <summary>
        /// Created by the first Post call if still null, then reused by later calls on the same
        /// instance.
        /// </summary>
        private CookieContainer cookieContainer;
        /// <summary>
        /// 返回Cookie对象
        /// </summary>
        public CookieContainer CookieContainer
        {
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }
        /// <summary>
        /// Sent as a raw Cookie header on every Post and replaced after each response with the
        /// container's header for the request URI.
        /// </summary>
        private string cookiesString;
        /// <summary>
        /// 返回Cookie值
        /// </summary>
        public string CookiesString
        {
            get { return cookiesString; }
            set { cookiesString = value; }
        }
        #endregion
        #region 发送POST请求
        /// <summary>
        /// 发送POST请求
        /// </summary>
        /// <param name="url">请求的url</param>
        /// <param name="param">post参数字典</param>
        /// <returns></returns>
        public string Post(string url, Dictionary<object, object> param)
        {
            // Builds a form-encoded body from param, sends it, and returns the response body read
            // as UTF-8. Failures are not thrown; the exception's Message comes back in place of a
            // body.
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            try
            {
                httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                httpRequest.UserAgent = "Mozilla / 5.0(Windows NT 6.1; Win64; x64) AppleWebKit / 537.36(KHTML, like Gecko) Chrome / 68.0.3440.75 Safari / 537.36";//谷歌用户代理
                httpRequest.Headers.Add("Cookie:" + CookiesString);
                //将Cookie容器信息给httpRequest的CookieContainer对象
                if (CookieContainer != null)
                {
                    httpRequest.CookieContainer = CookieContainer;
                }
                else
                {
                    httpRequest.CookieContainer = new CookieContainer();
                    CookieContainer = httpRequest.CookieContainer;
                }
                //拼接POST请求的参数，格式为：a=1&b=2
                if (param != null && param.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();
                    int k = 0;
                    // Keys are enumerated as string, so a key of another type throws
                    // InvalidCastException. Keys and values go in as their string form with no
                    // further encoding, for example a=1&b=2.
                    foreach (string i in param.Keys)
                    {
                        if (k > 0)
                        {
                            buffer.AppendFormat("&{0}={1}", i, param[i]);
                        }
                        else
                        {
                            buffer.AppendFormat("{0}={1}", i, param[i]);
                        }
                        k++;
                    }
                    //创建POST请求的字符串
                    byte[] data = Encoding.UTF8.GetBytes(buffer.ToString());
                    //把参数加入到请求对象中去，其实就相当于表达提交 method="post"
                    try
                    {
                        using (var reqStream = httpRequest.GetRequestStream())
                        {
                            reqStream.Write(data, 0, data.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A body that cannot be written is logged with its URL to error.txt in the
                        // program's folder, and its message is returned.
                        File.AppendAllText(Application.StartupPath + "\\error.txt", "错误url:" + url + "\r\n" + ex.Message);
                        Console.WriteLine(ex.Message);
                        return ex.Message;
                    }
                }
                //POST请求服务器端
                try
                {
                    string result = string.Empty;
                    using (httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                    {
                        // After the response, the container holds any cookies the server set, so
                        // both the response's cookie list and CookiesString are read back from it
                        // for the request URI.
                        httpResponse.Cookies = httpRequest.CookieContainer.GetCookies(httpRequest.RequestUri);
                        CookiesString = httpRequest.CookieContainer.GetCookieHeader(httpRequest.RequestUri);
                        if (httpResponse != null)
                        {
                            StreamReader sr = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8);
                            result = sr.ReadToEnd();
                            sr.Close();
                        }
                    }
                    //返回POST请求的结果
                    return result;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return ex.Message;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // The finally block runs after every return above, aborting the request and
                // closing the response.
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }

            }
        }
        #endregion
        #region 发送get请求
        /// <summary>
        /// 发送get请求
        /// </summary> 
        /// <param name="url">请求的url</param>
        /// <param name="timeout">请求的时间限制</param>
        /// <param name="cookies">请求携带的cookie信息</param>
        /// <returns></returns>
        public static string CreateGetHttpResponse(string url, int? timeout, CookieCollection cookies)
        {
            // Unlike Post, errors from the request reach the caller; only a null or empty url is
            // checked beforehand.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.UserAgent = "RK_C# 1.1";
            if (timeout != null && timeout.HasValue)
            {
                // timeout is in milliseconds, and when it is null the request's default timeout
                // applies.
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                // A container is created only when cookies are passed in, and cookies set by this
                // response are not kept anywhere.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string result = sr.ReadToEnd();
                sr.Close();
                return result;
            }
        }
        #endregion
        #endregion
        #region 上传文件
        /// <summary>
        /// 这是向 url 发送 POST 数据的公用方法（无线程。无回调）
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param">post 数据 是键/值</param> 
        /// <param name="fileByte">图片文件</param> 
        /// <returns></returns>
        public static string Post(string url, IDictionary<object, object> param, byte[] fileByte)
        {
            // The boundary is the current tick count in hex, prefixed with dashes.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // Every part opens with CRLF, --boundary and CRLF, so the same bytes start each form
            // field and the file part.
            byte[] boundaryLine = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.ContentType = "multipart/form-data; boundary=" + boundary;
            myReq.UserAgent = "RK_C# 1.2";
            myReq.Method = "POST";

            Stream Reqstream = null;
            try
            {
                Reqstream = myReq.GetRequestStream();
            }
            catch
            {
                // When the request stream cannot be opened, a fixed message string is returned
                // instead of a response.
                return "无法连接.请检查网络.";
            }

            //请求流
            string result = null;
            //发送POST数据
            string strTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
            // Each entry becomes one form-data part named by its key, with its value's string form
            // as content. param must not be null, and its keys must be strings.
            foreach (string key in param.Keys)
            {
                //头
                Reqstream.Write(boundaryLine, 0, boundaryLine.Length);
                string formitem = string.Format(strTemplate, key, param[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                Reqstream.Write(formitembytes, 0, formitembytes.Length);
            }

            //最后一个
            Reqstream.Write(boundaryLine, 0, boundaryLine.Length);

            string header = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
            // The file is always sent as field image, file name i.gif, type image/gif, whatever
            // fileByte actually holds.
            string postHeader = string.Format(header, "image", "i.gif", "image/gif");
            byte[] postHeaderBytes = System.Text.Encoding.UTF8.GetBytes(postHeader);
            Reqstream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
            //文件图片数据
            Reqstream.Write(fileByte, 0, fileByte.Length);

            //添加图片-三部分
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
            // The closing delimiter adds -- after the boundary and ends the body.
            Reqstream.Write(boundaryBytes, 0, boundaryBytes.Length);

            Reqstream.Close();
            WebResponse rsp = null;
            try
            {
                // Response errors are swallowed, so a null return means no response body was read.
                rsp = myReq.GetResponse();
                Stream stream = rsp.GetResponseStream();
                StreamReader sr = new StreamReader(stream);
                result = sr.ReadToEnd();
            }
            catch
            {

            }
            finally
            {
                if (rsp != null)
                    rsp.Close();
                myReq.Abort();
                myReq = null;
            }
            return result;
        }
        #endregion
        #region 下载文件
        /// <summary>
        /// 下载指定url的文件，更新显示的PROGRESS条
        /// </summary>
        /// <param name="prog">用来更新和初始化的PROGRESS条</param>
        /// <param name="URL"></param>
        /// <param name="savefilename">当前路径</param>
        /// <param name="label_percent">用于显示进度的LABEL控件</param>
        public static void DownloadFile(string URL, string savefilename, ProgressBar prog, Label label_percent)
        {
            #region 获得下载文件大小
            // Streams the body to savefilename in 1 KB chunks. prog may be null and is moved only
            // when the server reports ContentLength. label_percent is written on every chunk and
            // must be set.
            float percent = 0;
            try
            {
                HttpWebRequest Myrq = (HttpWebRequest)WebRequest.Create(URL);
                using HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
                long totalBytes = myrp.ContentLength;
                if (prog != null && totalBytes >= 0)
                {
                    prog.Maximum = (int)totalBytes;
                }
                Stream st = myrp.GetResponseStream();
                using Stream so = new FileStream(savefilename, FileMode.Create);
                long totalDownloadedByte = 0;
                byte[] by = new byte[1024];
                int osize = st.Read(by, 0, by.Length);
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    // DoEvents lets the form repaint between chunks because the download runs on
                    // the calling thread.
                    System.Windows.Forms.Application.DoEvents();
                    so.Write(by, 0, osize);
                    if (prog != null && totalBytes >= 0)
                    {
                        prog.Value = (int)totalDownloadedByte;
                    }
                    osize = st.Read(by, 0, by.Length);

                    // Gives the percentage of bytes written so far against the reported size; 512
                    // of 2048 gives 25.
                    percent = (float)totalDownloadedByte / totalBytes * 100;
                    label_percent.Text = "下载进度: " + percent.ToString() + "%";
                    System.Windows.Forms.Application.DoEvents();
                }
                so.Close();
                st.Close();
            }
            catch (System.Exception)
            {

                throw;
            }
            #endregion
        }
        #endregion
        #region 转码
        /// <summary>
        /// 参数只对中文、%、设置到Url中的"&"、回车换行符和加号进行编码，其它的特殊字符一律不编码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string EscapeDataStr(string s)
        {
            // Uri.EscapeDataString percent-encodes the UTF-8 bytes of every character other than
            // letters, digits and - _ . ~, so "a b&c" becomes "a%20b%26c".
            return Uri.EscapeDataString(s);
        }
        /// <summary>
        /// 参数只对由EscapeDataString编码后的字符进行解码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string UnEscapeDataStr(string s)
        {
            // Reverses every %XX sequence in s, including ones not produced by EscapeDataStr.
            return Uri.UnescapeDataString(s);
        }
        #endregion

    }
}
