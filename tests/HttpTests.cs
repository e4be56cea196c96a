/*
 * HTTP tests that run a local listener whose handler answers each request. They cover GET with
 * progress reporting and status codes, a retry after an empty GET body, and the fallback to Basic
 * authentication once a Digest attempt fails. They also check that POST bodies each arrive once
 * and that a file upload carries the file and reports bad credentials. Reply and Authorized are
 * the shared handler helpers, and Authorized writes the whole 401 reply itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Tormera.Common;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// The content length is set before the body is written, so the listener sends a
        /// fixed-length reply.
        /// </summary>
        private static void Reply(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static string RequestBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Takes Basic credentials ops/pw only; a request without them is challenged.
        /// </summary>
        private static bool Authorized(HttpListenerContext context)
        {
            // The header must match the Basic encoding of "ops:pw" exactly. Any other value, or
            // none, gets a challenge and an empty 401, and the caller must not reply again when
            // false is returned.
            if (context.Request.Headers["Authorization"] == "Basic " + System.Convert.ToBase64String(Encoding.ASCII.GetBytes("ops:pw"))) return true;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"device\"");
            Reply(context, 401, "");
            return false;
        }

        [Fact]
        public void GetReturnsTheBodyAndReportsProgress()
        {
            // /data answers 200, /fault answers 500 and any other path answers 404, all with the
            // same body.
            using (var server = new LocalHttpServer(c => Reply(c, c.Request.Url.AbsolutePath == "/data" ? 200 : c.Request.Url.AbsolutePath == "/fault" ? 500 : 404, "reading 42")))
            {
                var connection = new PermanentNetworkConnection();
                var progress = new SimpleProgressProvider();
                var updates = new List<int>();
                progress.ProgressUpdate += (s, e) => updates.Add(e.Value);

                var response = connection.RetrieveUrlByHttp(server.Url + "data", progress, "Fetching");

                Assert.Equal(HttpProtocolResponse.NoError, response.Response);
                Assert.Equal("reading 42", response.Data);
                // Progress starts at 0 and ends at 100.
                Assert.Equal(0, updates[0]);
                Assert.Equal(100, updates[updates.Count - 1]);

                Assert.Equal(HttpProtocolResponse.NotFound, connection.RetrieveUrlByHttp(server.Url + "missing").Response);
                // The 500 is checked through the response's numeric value, which equals the HTTP
                // status code.
                Assert.Equal(500, (int)connection.RetrieveUrlByHttp(server.Url + "fault").Response);
            }
        }

        [Fact]
        public void EmptyBodyIsRetried()
        {
            var requests = 0;
            // The first request gets an empty body and the second gets "second". Exactly two
            // requests show a single retry.
            using (var server = new LocalHttpServer(c => Reply(c, 200, ++requests == 1 ? "" : "second")))
            {
                var response = new PermanentNetworkConnection().RetrieveUrlByHttp(server.Url);

                Assert.Equal("second", response.Data);
                Assert.Equal(2, requests);
            }
        }

        [Fact]
        public void BasicOnlyServerIsReachedAfterTheDigestAttemptFails()
        {
            var schemes = new List<string>();
            using (var server = new LocalHttpServer(c =>
            {
                // Records the scheme word of each Authorization header, or "none" when the header
                // is absent.
                schemes.Add((c.Request.Headers["Authorization"] ?? "none").Split(' ')[0]);
                if (Authorized(c)) Reply(c, 200, "secret");
            }))
            {
                var connection = new DialUpNetworkConnection { User = "ops", Password = "pw" };

                var response = connection.RetrieveUrlByHttp(server.Url);

                Assert.Equal("secret", response.Data);
                // Only the last request used Basic, so the earlier attempts carried no header or
                // another scheme.
                Assert.Equal("Basic", schemes[schemes.Count - 1]);
                Assert.DoesNotContain("Basic", schemes.GetRange(0, schemes.Count - 1));

                connection.Password = "wrong";
                // A wrong password is still challenged after Basic, which is reported as an
                // authentication failure.
                Assert.Equal(HttpProtocolResponse.AuthenticationFailure, connection.RetrieveUrlByHttp(server.Url).Response);
            }
        }

        [Fact]
        public void PostDeliversTheTextAndReportsCreated()
        {
            var posted = new List<string>();
            using (var server = new LocalHttpServer(c =>
            {
                posted.Add(RequestBody(c));
                // /new answers 201, /quiet answers with an empty body, and any other path answers
                // 200 with "ok".
                Reply(c, c.Request.Url.AbsolutePath == "/new" ? 201 : 200, c.Request.Url.AbsolutePath == "/quiet" ? "" : "ok");
            }))
            {
                var connection = new PermanentNetworkConnection();

                // More posts on one connection than its connection maximum of 3.
                for (var level = 0; level < 5; level++)
                {
                    var response = connection.PostToUrlByHttp(server.Url + "log", "level=" + level);
                    Assert.Equal(HttpProtocolResponse.NoError, response.Response);
                    Assert.Equal("ok", response.Data);
                }
                // Every body arrived once and in order, past the connection maximum.
                Assert.Equal(new[] { "level=0", "level=1", "level=2", "level=3", "level=4" }, posted);

                // An empty reply to a POST that went through does not send it again.
                Assert.Equal(HttpProtocolResponse.NoError, connection.PostToUrlByHttp(server.Url + "quiet", "level=5").Response);
                Assert.Equal("level=5", posted[posted.Count - 1]);
                // Six bodies in all show that the empty reply to "level=5" was not sent again,
                // unlike the GET retry.
                Assert.Equal(6, posted.Count);

                Assert.Equal(HttpProtocolResponse.Created, connection.PostToUrlByHttp(server.Url + "new", "x=1").Response);
            }
        }

        [Fact]
        public void UploadDeliversTheFileAndReportsAuthenticationFailure()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "event log contents");
            var bodies = new List<string>();
            using (var server = new LocalHttpServer(c =>
            {
                // Challenged requests stop here, so only authorized uploads are recorded.
                if (!Authorized(c)) return;
                bodies.Add(RequestBody(c));
                Reply(c, 200, "");
            }))
            {
                var connection = new PermanentNetworkConnection { User = "ops", Password = "pw" };
                Assert.Equal(HttpProtocolResponse.NoError, connection.UploadFile(server.Url, "log", file).Response);
                // The file arrives as a form part named "log" that holds the file's text.
                Assert.Contains("name=\"log\"", bodies[0]);
                Assert.Contains("event log contents", bodies[0]);

                connection.Password = "wrong";
                Assert.Equal(HttpProtocolResponse.AuthenticationFailure, connection.UploadFile(server.Url, "log", file).Response);
            }
            File.Delete(file);
        }
    }
}
