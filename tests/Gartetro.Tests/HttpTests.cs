/*
 * Tests HttpUtility against the local server for GET, JSON POST, HEAD and file download, in sync
 * and async forms where both exist. The server's request log shows which headers and cookies
 * arrived. Error statuses yield null rather than throwing. The content header helpers are also run
 * on plain header dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Example;
using Gartetro.Utils;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace Gartetro.Tests
{
    public class HttpTests : AppTest
    {
        private const string Site = "http://normal.gartetroapp.example";

        /// <summary>
        /// A new instance is built on each access, so the Connection header added in
        /// HeadersWithCookies does not leak into other tests; its two cookies travel as the single
        /// header "a=1; b=2".
        /// </summary>
        private static HttpUtilityRequest Request => new HttpUtilityRequest
        {
            Headers = { ["X-App"] = "normal" },
            Cookies = { ["a"] = "1", ["b"] = "2" }
        };

        /// <summary>
        /// Takes the latest request for the path, so after repeated calls the check applies to the
        /// most recent one.
        /// </summary>
        private static LocalServer.Request Received(string path) => AppHost.Server.Requests.Last(r => r.Path == path);

        [Fact]
        public void GetWithHeaders()
        {
            Assert.Equal("tenant", HttpUtility.Get<Dictionary<string, string>>(new Uri(Site + "/info.json"), Request)["name"]);
            Assert.Equal("tenant", Task.Run(() => HttpUtility.GetAsync<Dictionary<string, string>>(new Uri(Site + "/info.json"), Request)).Result["name"]);
            Assert.Equal("normal", Received("/info.json").Headers["X-App"]);
            // A 404 yields null and reports the status through the out parameter.
            Assert.Null(HttpUtility.Get<Dictionary<string, string>>(new Uri(Site + "/status/404"), null, out int status));
            Assert.Equal(404, status);
        }

        [Theory]
        [InlineData("/report", "ok")]
        [InlineData("/status/500", null)]
        public void PostAsJson(string path, string expected)
        {
            Assert.Equal(expected, HttpUtility.PostAsJson<string>(new Uri(Site + path), Request, new { id = 1 }));
            Assert.StartsWith("application/json", Received(path).Headers["Content-Type"]);
            Assert.Equal(expected, Task.Run(() => HttpUtility.PostAsJsonAsync<string>(new Uri(Site + path), Request, new { id = 2 })).Result);
            Assert.Equal("normal", Received(path).Headers["X-App"]);
        }

        [Theory]
        [InlineData("/download/report.pdf", "close", "application/pdf", 15L, "report.pdf")]
        [InlineData("/status/404", null, null, null, null)]
        public void HeadersWithCookies(string path, string connection, string type, long? length, string file)
        {
            var request = Request;
            request.Headers["Connection"] = "close";
            // The helper sends a HEAD request; for the 404 row the Connection, type, length and
            // file name all come back null.
            var headers = Task.Run(() => HttpUtility.GetHeadersAsync(new Uri(Site + path), request)).Result;
            Assert.Equal("HEAD", Received(path).Method);
            Assert.Equal("a=1; b=2", Received(path).Headers["Cookie"]);
            Assert.Equal(connection, headers.GetValueOrDefault("Connection"));
            Assert.Equal(type, HttpUtility.GetContentType(headers));
            Assert.Equal(length, HttpUtility.GetContentLength(headers));
            Assert.Equal(file, HttpUtility.GetContentDisposition(headers)?.FileName);
        }

        [Fact]
        public void DownloadWithCookiesAndDisposition()
        {
            // Passing only the cookie dictionary still produces the combined Cookie header.
            var file = Task.Run(() => HttpUtility.DownloadFileAsync(Site + "/download/report.pdf", Request.Cookies)).Result;
            Assert.Equal("a=1; b=2", Received("/download/report.pdf").Headers["Cookie"]);
            Assert.Equal("%PDF-1.1\n%%EOF\n", System.Text.Encoding.UTF8.GetString(file.ContentAsBytes));
            Assert.Equal("application/pdf", file.GetContentType());
            var disposition = HttpUtility.GetContentDisposition(file.ContentHeaders);
            Assert.Equal("attachment", disposition.DispositionType);
            Assert.Equal("report.pdf", disposition.FileName);
            // A 204 response yields null instead of an empty file.
            Assert.Null(Task.Run(() => HttpUtility.DownloadFileAsync(Site + "/status/204")).Result);
        }

        [Theory]
        [InlineData("Content-Disposition", "attachment; filename=\"a.pdf\"", "attachment|a.pdf", null, null)]
        [InlineData("Content-Disposition", "; ;", null, null, null)]
        [InlineData("Content-Type", "image/png", null, "image/png", null)]
        [InlineData("Content-Length", "1024", null, null, 1024L)]
        [InlineData("Content-Length", "many", null, null, null)]
        public void HeaderValues(string name, string value, string disposition, string type, long? length)
        {
            var headers = new Dictionary<string, string> { [name] = value };
            var parsed = HttpUtility.GetContentDisposition(headers);
            Assert.Equal(disposition, parsed == null ? null : parsed.DispositionType + "|" + parsed.FileName);
            Assert.Equal(type, HttpUtility.GetContentType(headers));
            Assert.Equal(length, HttpUtility.GetContentLength(headers));
        }

        [Fact]
        public void NullQueryThrows()
        {
            Assert.Throws<ArgumentNullException>(() => HttpUtility.ParseQueryString(null));
        }
    }
}
