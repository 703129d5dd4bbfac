using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Localization;
using Xunit;
using static WebFetch.WebRequests;

namespace Tests.WelroDex
{
    public class WebRequestsTests
    {
        /// <summary>Answers with the request's method, path and body, and under /cookie its cookie header;
        /// /cookie/set sets one, /cookie/redirect sends the client on to /cookie/target, /loop back to itself, /gzip answers 5000 letters compressed.</summary>
        static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            byte[] answer = Encoding.UTF8.GetBytes(request.HttpMethod + " " + request.Url.AbsolutePath + " " + body
                + (request.Url.AbsolutePath.StartsWith("/cookie/") ? " [" + request.Headers["Cookie"] + "]" : ""));
            switch (request.Url.AbsolutePath)
            {
                case "/cookie/set":
                    response.AppendHeader("Set-Cookie", "session=" + request.QueryString["v"] + "; path=/");
                    break;
                case "/cookie/redirect":
                    response.StatusCode = 302;
                    // The client reads the target from the header the string table names.
                    response.AppendHeader(StringTable.Get(3404), "/cookie/target");
                    break;
                case "/loop":
                    response.StatusCode = 302;
                    response.AppendHeader(StringTable.Get(3404), "/loop");
                    break;
                case "/gzip":
                    var packed = new MemoryStream();
                    using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                        gzip.Write(Encoding.ASCII.GetBytes(new string('x', 5000)), 0, 5000);
                    answer = packed.ToArray();
                    response.AppendHeader("Content-Encoding", "gzip");
                    break;
            }
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer, 0, answer.Length);
        }

        [Fact]
        public void GetsTextOneAtATimeAndInParallelBlocksAndBytes()
        {
            using (var server = new LoopbackHttp(Serve))
            {
                var one = Get(server.Url + "one");
                Assert.Null(one.Error);
                Assert.Equal(200, one.StatusCode);
                Assert.Equal(StringTable.Get(3424) + " /one ", one.Location);

                var urls = Enumerable.Range(0, 14).Select(i => server.Url + "page" + i).ToList();
                var all = GetAll(urls);
                Assert.Equal(urls.Select(u => StringTable.Get(3424) + " " + new Uri(u).AbsolutePath + " "), all.Select(r => r.Location));

                var bytes = GetNoCache(server.Url + "raw");
                Assert.Equal(StringTable.Get(3424) + " /raw ", Encoding.UTF8.GetString(bytes.Content));
            }
        }

        [Fact]
        public void PostsAFormAndText()
        {
            using (var server = new LoopbackHttp(Serve))
            {
                var form = PostForm(server.Url + "form", new NameValueCollection { { "name", "a b&c" } });
                Assert.Equal(StringTable.Get(3434) + " /form name=a+b%26c", Encoding.UTF8.GetString(form.Content));

                var text = PostText(server.Url + "text", "plain words", "text/plain", new List<string>());
                Assert.Equal(StringTable.Get(3434) + " /text plain words", Encoding.UTF8.GetString(text.Content));
            }
        }

        [Fact]
        public void KeepsTheServersCookieAndFollowsARedirect()
        {
            using (var server = new LoopbackHttp(Serve))
            {
                Get(server.Url + "cookie/set?v=42");
                Assert.Equal(StringTable.Get(3424) + " /cookie/next  [session=42]", Get(server.Url + "cookie/next").Location);

                var moved = Get(server.Url + "cookie/redirect");
                Assert.Equal(StringTable.Get(3424) + " /cookie/target  [session=42]", moved.Location);
                Assert.Equal(new[] { server.Url + "cookie/target" }, moved.Uris.Cast<string>());

                var looped = System.Threading.Tasks.Task.Run(() => Get(server.Url + "loop"));
                Assert.True(looped.Wait(30000));
                Assert.IsAssignableFrom<WebException>(looped.Result.Error);
            }
        }

        [Fact]
        public void AGzipReplyComesBackWhole()
        {
            using (var server = new LoopbackHttp(Serve))
                Assert.Equal(new string('x', 5000), Get(server.Url + "gzip").Location);
        }

        [Fact]
        public void AnUnreachableHostGivesTheErrorInsideTheResult()
        {
            var result = Get("http://127.0.0.1:1/");
            Assert.IsAssignableFrom<WebException>(result.Error);
            Assert.Null(result.Location);
        }
    }
}
