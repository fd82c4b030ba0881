/*
 * Tests the HTTP, address and socket helpers against servers started inside each test on the
 * loopback address. WebServer answers HTTP requests on a background thread until disposed,
 * AnswerOnce serves one raw TCP exchange, and FreePort supplies a port nothing listens on, used
 * both to start servers and to provoke refused connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace dbhelp.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 for the duration of one test: /login sets a cookie, /echo
    /// answers the body and the cookie it got, /upload the length of the body, /file 5000 bytes.
    /// </summary>
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public WebServer()
        {
            Url = "http://127.0.0.1:" + NetTests.FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the test process alive, and Serve ends once
            // Dispose closes the listener.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once the listener is closed, which is how the loop ends when
                // Dispose runs during a wait.
                try { ctx = listener.GetContext(); } catch { return; }
                // The body is read in full for every path so that /echo can return it and /upload
                // can search it.
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                byte[] answer;
                if (path == "/file")
                {
                    answer = new byte[5000];
                    // Only the last byte is non-zero, so a download that drops or misplaces the
                    // end is caught.
                    answer[4999] = 7;
                }
                else
                {
                    if (path == "/login")
                    {
                        ctx.Response.Headers.Add("Set-Cookie", "sid=42; Path=/");
                    }
                    // /upload answers the media type without parameters and whether the body holds
                    // a file part named i.gif and a note field with value hi; other paths answer
                    // method, body and Cookie header, so a bare GET gives "GET  cookie=", the
                    // double space coming from the empty body.
                    string text = path == "/upload" ? ctx.Request.ContentType.Split(';')[0] + " " + body.Contains("filename=\"i.gif\"") + " " + body.Contains("name=\"note\"\r\n\r\nhi")
                        : ctx.Request.HttpMethod + " " + body + " cookie=" + ctx.Request.Headers["Cookie"];
                    answer = Encoding.UTF8.GetBytes(text);
                }
                // Setting the length before writing sends a Content-Length header; the download
                // test expects its progress maximum to equal it.
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class NetTests
    {
        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released so the
            // caller can bind it or expect a refused connection there.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request on a TcpListener on 127.0.0.1 with the given text, sent in two parts
        /// a moment apart, and closes; returns the port
        /// and, through the task's result, the request it got.
        /// </summary>
        public static System.Threading.Tasks.Task<string> AnswerOnce(string answer, out int port)
        {
            // The listener starts before the task so the port is known and connections are
            // accepted before the caller connects.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            return System.Threading.Tasks.Task.Run(() =>
            {
                using (TcpClient c = l.AcceptTcpClient())
                {
                    byte[] buf = new byte[1024];
                    // A single read is taken as the whole request, enough for the short texts
                    // these tests send.
                    int n = c.GetStream().Read(buf, 0, buf.Length);
                    byte[] a = Encoding.UTF8.GetBytes(answer);
                    // The answer goes out in two halves 100 ms apart, so a client that stops after
                    // its first read gets only part; stopping the listener and disposing the
                    // client then ends the stream.
                    c.GetStream().Write(a, 0, a.Length / 2);
                    Thread.Sleep(100);
                    c.GetStream().Write(a, a.Length / 2, a.Length - a.Length / 2);
                    l.Stop();
                    return Encoding.UTF8.GetString(buf, 0, n);
                }
            });
        }

        [Fact]
        public void GetAndUrlInfo()
        {
            using (var web = new WebServer())
            {
                Assert.Equal("GET  cookie=", help_URL.CreateGetHttpResponse(web.Url + "echo", 5000, null));
                CookieCollection cookies = new CookieCollection();
                cookies.Add(new Cookie("sid", "9", "/", "127.0.0.1"));
                // A cookie passed in is sent along, as the echoed sid=9 shows.
                Assert.Equal("GET  cookie=sid=9", help_URL.CreateGetHttpResponse(web.Url + "echo", null, cookies));
                // The fetches run in a task so the ten-second wait can fail the test instead of
                // hanging it; an assertion failing inside surfaces when Wait throws.
                var fetches = System.Threading.Tasks.Task.Run(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Equal("GET  cookie=", webHelp.GetUrl_Info(web.Url + "echo"));
                        Assert.Equal("GET  cookie=", webHelp.GetUrl_Info(web.Url + "echo", Encoding.UTF8));
                    }
                });
                Assert.True(fetches.Wait(10000));
                // An empty URL throws ArgumentNullException rather than returning an error string.
                Assert.Throws<ArgumentNullException>(() => help_URL.CreateGetHttpResponse("", null, null));
            }
        }

        [Fact]
        public void PostKeepsCookies()
        {
            using (var web = new WebServer())
            {
                help_URL http = new help_URL();
                // The same help_URL instance keeps the cookie set by /login, exposes it through
                // CookiesString and sends it with the next Post.
                Assert.StartsWith("POST user=a&pwd=b", http.Post(web.Url + "login", new Dictionary<object, object> { { "user", "a" }, { "pwd", "b" } }));
                Assert.Equal("sid=42", http.CookiesString);
                Assert.Equal("POST q=1 cookie=sid=42", http.Post(web.Url + "echo", new Dictionary<object, object> { { "q", "1" } }));
            }
        }

        [Fact]
        public void UploadAndDownload()
        {
            using (var web = new WebServer())
            {
                Assert.Equal("multipart/form-data True True", help_URL.Post(web.Url + "upload", new Dictionary<object, object> { { "note", "hi" } }, new byte[] { 71, 73, 70 }));
                // A refused connection gives a fixed message instead of an exception.
                Assert.Equal("无法连接.请检查网络.", help_URL.Post("http://127.0.0.1:" + FreePort() + "/upload", new Dictionary<object, object>(), new byte[1]));

                string file = Path.GetTempFileName();
                ProgressBar prog = new ProgressBar();
                Label label = new Label();
                // The download fills the progress bar up to the byte count and writes the
                // percentage into the label.
                help_URL.DownloadFile(web.Url + "file", file, prog, label);
                byte[] got = File.ReadAllBytes(file);
                File.Delete(file);
                Assert.Equal(5000, got.Length);
                Assert.Equal(7, got[4999]);
                Assert.Equal(5000, prog.Maximum);
                Assert.Equal(5000, prog.Value);
                Assert.Equal("下载进度: 100%", label.Text);
                // Unlike Post, a refused download throws WebException.
                Assert.Throws<WebException>(() => help_URL.DownloadFile("http://127.0.0.1:" + FreePort() + "/file", file, null, label));
            }
        }

        [Fact]
        public void AddressesAndSockets()
        {
            Assert.True(helpNet.isIpAddress("127.0.0.1"));
            Assert.False(helpNet.isIpAddress("localhost"));
            Assert.Equal("127.0.0.1", helpNet.getIPaddress("localhost"));
            Assert.Equal("127.0.0.2", helpNet.getIPaddress("127.0.0.2"));
            // getIPaddress resolves a name to its address, passes an address through unchanged and
            // gives an empty string for a name that does not resolve.
            Assert.Equal("", helpNet.getIPaddress("no-such-host.invalid"));

            int port;
            var server = AnswerOnce("pong", out port);
            // The reply must be read until the server closes to get both halves, and the server's
            // result shows what was sent; a refused port gives an empty string, while a host that
            // is not an address throws FormatException.
            Assert.Equal("pong", helpNet.getSocketRequest("127.0.0.1", port, "ping"));
            Assert.Equal("ping", server.Result);
            Assert.Equal("", helpNet.getSocketRequest("127.0.0.1", FreePort(), "ping"));
            Assert.Throws<FormatException>(() => helpNet.getSocketRequest("not an ip", 1, "ping"));
        }
    }
}
