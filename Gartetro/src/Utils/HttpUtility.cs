/*
 * Wraps HttpClient for the app's web calls: GET and JSON POST that deserialize the body into T,
 * file download into bytes, and HEAD requests that reduce response headers to a string dictionary.
 * Helpers then read Content-Disposition, Content-Type and Content-Length out of such dictionaries.
 * Per-call headers, cookies and an optional client factory travel in HttpUtilityRequest. Download,
 * URI and header-reading failures are reported to App Center Crashes and turned into null, while
 * the GET, POST and HEAD methods let send errors propagate. HttpValueCollection parses and
 * rebuilds query strings as an ordered list of pairs matched case-insensitively.
 */
using FFImageLoading;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Gartetro.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Settings;

namespace Gartetro.Utils
{
    public sealed class HttpUtility
    {
        /// <summary>
        /// Strips one leading '?' so both "?a=1" and "a=1" parse the same; the remainder is always
        /// treated as URL-encoded.
        /// </summary>
        public static HttpValueCollection ParseQueryString(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if (query.Length > 0 && query[0] == '?')
            {
                query = query.Substring(1);
            }
            return new HttpValueCollection(query, true);
        }

        /// <summary>
        /// Returns null instead of throwing when the string is not a valid absolute URI, after
        /// reporting the exception.
        /// </summary>
        public static Uri GetUri(string url)
        {
            try
            {
                return new Uri(url);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null unless the status is exactly 200 OK, so other 2xx codes also count as
        /// failure, as do send and read exceptions.
        /// </summary>
        public static async Task<HttpUtilityResponse> DownloadFileAsync(string url, Dictionary<string, string> cookies = null)
        {
            // UseCookies is off so the handler does not manage cookies itself and the Cookie
            // header built below is the one sent.
            using (var handler = new ProgressMessageHandler(new HttpClientHandler { UseCookies = false }))
            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (cookies?.Keys.Any() ?? false)
                {
                    // Each pair is appended as " key=value;", then the leading space and trailing
                    // semicolon are cut, e.g. {a:1, b:2} gives " a=1; b=2;" and then "a=1; b=2".
                    string cookieHeader = "";
                    foreach (var cook in cookies)
                    {
                        cookieHeader += $" {cook.Key}={cook.Value};";
                    }
                    cookieHeader = cookieHeader.Remove(0, 1);
                    cookieHeader = cookieHeader.Remove(cookieHeader.Length - 1, 1);
                    request.Headers.Add("Cookie", cookieHeader);
                }
                try
                {
                    var msg = await client.SendAsync(request);
                    if(msg?.Content != null && msg?.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var result = new HttpUtilityResponse();
                        result.ContentAsBytes = await msg.Content.ReadAsByteArrayAsync();
                        result.ContentHeaders = msg.Content.Headers;
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Convenience overload that discards the status code.
        /// </summary>
        public static T Get<T>(Uri uri, HttpUtilityRequest request)
        {
            int statusCode = 0;
            return Get<T>(uri, request, out statusCode);
        }

        public async static Task<T> GetAsync<T>(Uri uri, HttpUtilityRequest request)
        {
            // GetClient is called without the request here, so a ClientGetter on the request is
            // not used by the GET methods.
            using var client = GetClient();
            if (request != null)
            {
                if (request.Headers?.Any() ?? false)
                {
                    foreach (var header in request.Headers)
                    {
                        // TryAddWithoutValidation skips header-format checks, so values are sent
                        // as given and a rejected header is silently dropped.
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }

            using var response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                // ReadAsAsync uses the System.Net.Http.Formatting media-type formatters, so the
                // response content type must be one they can read, such as JSON.
                return await response.Content.ReadAsAsync<T>();
            }
            // Any non-2xx status yields default(T): null for reference types, zero or false for
            // value types.
            return default(T);
        }

        /// <summary>
        /// statusCode is set only once a response arrives; if the send throws, the exception
        /// reaches the caller and no code is reported.
        /// </summary>
        public static T Get<T>(Uri uri, HttpUtilityRequest request, out int statusCode)
        {
            using var client = GetClient();
            if (request != null)
            {
                if (request.Headers?.Any() ?? false)
                {
                    foreach (var header in request.Headers)
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }

            // Blocks the calling thread on the async send by reading Result.
            using var response = client.GetAsync(uri).Result;
            statusCode = (int)response.StatusCode;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<T>().Result;
            }
            return default(T);
        }

        /// <summary>
        /// Unlike the GET methods, passes the request to GetClient, so a supplied ClientGetter
        /// decides which client is used; headers are then added to that client's default headers.
        /// </summary>
        public static T PostAsJson<T>(Uri uri, HttpUtilityRequest request, object content)
        {
            var client = GetClient(request);
            if (request != null)
            {
                if (request.Headers?.Any() ?? false)
                {
                    foreach (var header in request.Headers)
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }

            Console.WriteLine("SendDeliveryReport ... Start Sending");
            // PostAsJsonAsync serializes content as JSON in the body; the console lines around it
            // only log start and final status.
            var response = client.PostAsJsonAsync(uri, content).Result;
            Console.WriteLine($"SendDeliveryReport ... Done Sending == {response.StatusCode}");
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<T>().Result;
            }
            return default(T);
        }

        /// <summary>
        /// Awaiting counterpart of PostAsJson with the same client selection, headers and
        /// default(T) on a non-success status.
        /// </summary>
        public async static Task<T> PostAsJsonAsync<T>(Uri uri, HttpUtilityRequest request, object content)
        {
            var client = GetClient(request);
            if (request != null)
            {
                if (request.Headers?.Any() ?? false)
                {
                    foreach (var header in request.Headers)
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }

            Console.WriteLine("SendDeliveryReport ... Start Sending");
            var response = await client.PostAsJsonAsync(uri, content);
            Console.WriteLine($"SendDeliveryReport ... Done Sending == {response.StatusCode}");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<T>();
            }
            return default(T);
        }

        /// <summary>
        /// Sends HEAD and keeps only the first value of each header, content headers included. The
        /// dictionary is empty, not null, when the status is not successful.
        /// </summary>
        public async static Task<Dictionary<string,string>> GetHeadersAsync(Uri uri, HttpUtilityRequest request)
        {
            // Created up front so a failed status still returns an empty dictionary.
            var headers = new Dictionary<string, string>();
            var response = await GetResponse(uri, HttpMethod.Head, request);
            if (response.IsSuccessStatusCode)
            {
                // Response and content headers are merged into one dictionary; Add throws if the
                // same name appears in both.
                foreach(var headerValue in response.Headers.Concat(response.Content.Headers))
                {
                    headers.Add(headerValue.Key, headerValue.Value.FirstOrDefault());
                }
            }
            return headers;
        }

        /// <summary>
        /// Builds a fresh client per call, applying request headers as client defaults and cookies
        /// as a single Cookie header on the message, in the same "a=1; b=2" form as
        /// DownloadFileAsync.
        /// </summary>
        private async static Task<HttpResponseMessage> GetResponse(Uri uri, HttpMethod method, HttpUtilityRequest request)
        {
            using (var handler = new ProgressMessageHandler(new HttpClientHandler { UseCookies = false }))
            using (var client = new HttpClient(handler))
            {
                var requestMessage = new HttpRequestMessage(method, uri);
                if (request != null)
                {
                    if (request.Headers?.Any() ?? false)
                    {
                        foreach (var item in request.Headers)
                        {
                            client.DefaultRequestHeaders.TryAddWithoutValidation(item.Key, item.Value);
                        }
                    }
                    if (request?.Cookies?.Keys.Any() ?? false)
                    {
                        string cookieHeader = "";
                        foreach (var cook in request.Cookies)
                        {
                            cookieHeader += $" {cook.Key}={cook.Value};";
                        }
                        cookieHeader = cookieHeader.Remove(0, 1);
                        cookieHeader = cookieHeader.Remove(cookieHeader.Length - 1, 1);
                        requestMessage.Headers.Add("Cookie", cookieHeader);
                    }
                }
                return await client.SendAsync(requestMessage);
            }
        }

        /// <summary>
        /// A ClientGetter on the request wins; otherwise a new HttpClient with no base address and
        /// no default headers, so callers must pass absolute URIs.
        /// </summary>
        private static HttpClient GetClient(HttpUtilityRequest request = null)
        {
            if(request?.ClientGetter != null)
            {
                return request.ClientGetter();
            }
            var client = new HttpClient { BaseAddress = null };
            client.DefaultRequestHeaders.Clear();
            return client;
        }

        /// <summary>
        /// This and the next two overloads only reshape headers into name to value-list form for
        /// the shared parser below.
        /// </summary>
        public static HttpUtilityContentDisposition GetContentDisposition(HttpResponseHeaders headers)
        {
            var responseHeader = new Dictionary<string, IEnumerable<string>>();
            foreach(var header in headers)
            {
                responseHeader.Add(header.Key, header.Value);
            }
            return GetContentDisposition(responseHeader);
        }

        public static HttpUtilityContentDisposition GetContentDisposition(HttpContentHeaders headers)
        {
            var responseHeader = new Dictionary<string, IEnumerable<string>>();
            foreach (var header in headers)
            {
                responseHeader.Add(header.Key, header.Value);
            }
            return GetContentDisposition(responseHeader);
        }

        public static HttpUtilityContentDisposition GetContentDisposition(Dictionary<string, string> headers)
        {
            var responseHeader = new Dictionary<string, IEnumerable<string>>();
            foreach (var header in headers)
            {
                // A single string becomes a one-item list, so each header keeps exactly one value
                // here.
                responseHeader.Add(header.Key, new List<string> { header.Value });
            }
            return GetContentDisposition(responseHeader);
        }

        /// <summary>
        /// The key lookup uses the dictionary's own comparer, which is case-sensitive for
        /// dictionaries built by the overloads above, so only the exact name "Content-Disposition"
        /// is found.
        /// </summary>
        public static HttpUtilityContentDisposition GetContentDisposition(Dictionary<string, IEnumerable<string>> headers)
        {
            try
            {
                if (headers?.ContainsKey("Content-Disposition") ?? false)
                {
                    foreach (var cd in headers["Content-Disposition"])
                    {
                        // Parse throws on a malformed value; the catch below then reports it and
                        // the method returns null instead of trying later values.
                        var c = ContentDispositionHeaderValue.Parse(cd);
                        // The first value having a disposition type or a file name wins; values
                        // with neither are skipped, and null comes back if none qualifies.
                        if (c != null && ((c.DispositionType?.Length > 0) || (c.FileName?.Length > 0)))
                        {
                            return new HttpUtilityContentDisposition
                            {
                                FileName = c.FileName,
                                DispositionType = c.DispositionType
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Case-sensitive exact-key lookup that returns the raw header string, media type and
        /// parameters together.
        /// </summary>
        public static string GetContentType(Dictionary<string, string> headers)
        {
            try
            {
                if (headers?.ContainsKey("Content-Type") ?? false)
                {
                    return headers["Content-Type"];
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        public static long? GetContentLength(Dictionary<string, string> headers)
        {
            try
            {
                if (headers?.ContainsKey("Content-Length") ?? false)
                {
                    // A non-numeric value makes Convert throw FormatException, which is caught and
                    // gives null.
                    return Convert.ToInt64(headers["Content-Length"]);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }
    }

    /// <summary>
    /// One query-string pair; Key is null when the source segment had no '='.
    /// </summary>
    public sealed class HttpValue
    {
        public HttpValue() { }
        public HttpValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    public sealed class HttpUtilityContentDisposition
    {
        public HttpUtilityContentDisposition() { }
        public string FileName { get; set; }
        public string DispositionType { get; set; }
    }

    /// <summary>
    /// Pairs keep their insertion order and duplicate keys are allowed; every key lookup ignores
    /// case.
    /// </summary>
    public class HttpValueCollection : Collection<HttpValue>
    {
        public HttpValueCollection() { }
        
        public HttpValueCollection(string query)
            : this(query, true)
        {
        }

        /// <summary>
        /// When urlencoded is true, keys and values are unescaped while parsing; null or empty
        /// input leaves the collection empty.
        /// </summary>
        public HttpValueCollection(string query, bool urlencoded)
        {
            if (!string.IsNullOrEmpty(query))
            {
                FillFromString(query, urlencoded);
            }
        }

        public string this[string key]
        {
            // Uses First, so a missing key throws InvalidOperationException, and with duplicates
            // only the earliest pair is read or written.
            get { return (this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value); }
            set { this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value; }
        }

        public void Add(string key, string value)
        {
            Add(new HttpValue(key, value));
        }

        public bool ContainsKey(string key)
        {
            return this.Any(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public string[] GetValues(string key)
        {
            return this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).ToArray();
        }

        public void Remove(string key)
        {
            // Matches are copied with ToList before removing, since removing while enumerating the
            // collection would throw.
            this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(x => Remove(x));
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public virtual string ToString(bool urlencoded)
        {
            return ToString(urlencoded, null);
        }

        /// <summary>
        /// excludeKeys is checked against the raw key before encoding. Keys are encoded with
        /// WebUtility.UrlEncode, which turns spaces into '+', while values use
        /// Uri.EscapeDataString, giving %20.
        /// </summary>
        public virtual string ToString(bool urlencoded, IDictionary excludeKeys)
        {
            if (Count == 0)
                return String.Empty;

            var sb = new StringBuilder();

            foreach (var item in this)
            {
                string key = item.Key;
                if (excludeKeys == null || !excludeKeys.Contains(key))
                {
                    string value = item.Value;

                    if (urlencoded)
                    {
                        key = WebUtility.UrlEncode(key);
                    }

                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }

                    // A null key writes only the value, and an empty value leaves "key=", so
                    // parsing the output rebuilds the same shape.
                    sb.Append(key != null ? (key + "=") : String.Empty);

                    if (value != null && value.Length > 0)
                    {
                        if (urlencoded)
                        {
                            value = Uri.EscapeDataString(value);
                        }

                        sb.Append(value);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Walks the string once; the inner loop stops on '&amp;' and the outer loop's i++ then
        /// steps past it to start the next segment.
        /// </summary>
        private void FillFromString(string query, bool urlencoded)
        {
            int length = (query != null) ? query.Length : 0;
            for (int i = 0; i < length; i++)
            {
                int startIndex = i;
                int equalsIndex = -1;
                while (i < length)
                {
                    char ch = query[i];
                    if (ch == '=')
                    {
                        if (equalsIndex < 0)
                        {
                            // Only the first '=' splits a segment, so "a=b=c" gives key "a" and
                            // value "b=c".
                            equalsIndex = i;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }
                    i++;
                }

                string key = null;
                string value = null;
                if (equalsIndex >= 0)
                {
                    key = query.Substring(startIndex, equalsIndex - startIndex);
                    value = query.Substring(equalsIndex + 1, (i - equalsIndex) - 1);
                }
                else
                {
                    // A segment without '=' becomes a pair with a null key, e.g. "a=1&b" yields
                    // ("a","1") and (null,"b").
                    value = query.Substring(startIndex, i - startIndex);
                }

                if (urlencoded)
                {
                    Add(key != null ? Uri.UnescapeDataString(key) : null, Uri.UnescapeDataString(value));
                }
                else
                {
                    Add(key, value);
                }

                // A trailing '&' adds an empty pair with a null key, so "a=1&" yields ("a","1")
                // and (null,"").
                if ((i == (length - 1)) && (query[i] == '&'))
                {
                    Add(null, string.Empty);
                }
            }
        }
    }

    public class HttpUtilityRequest
    {
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, string> Cookies { get; set; }
        /// <summary>
        /// When set, the JSON POST methods call this to obtain their client in place of building a
        /// new one.
        /// </summary>
        public Func<HttpClient> ClientGetter { get; set; } = null;
        public HttpUtilityRequest()
        {
            Headers = new Dictionary<string, string>();
            Cookies = new Dictionary<string, string>();
            ClientGetter = null;
        }
    }

    public class HttpUtilityResponse
    {
        public byte[] ContentAsBytes { get; set; }

        public HttpContentHeaders ContentHeaders { get; set; }

        /// <summary>
        /// Matches the header name ignoring case and returns its first value, or null when there
        /// are no headers or no content-type entry.
        /// </summary>
        public string GetContentType()
        {
            if (ContentHeaders == null)
                return null;

            const string contentTypeHeader = "content-type";
            var contentTypePair =
                ContentHeaders.FirstOrDefault(
                    h => h.Key.Equals(contentTypeHeader, StringComparison.InvariantCultureIgnoreCase));
            // FirstOrDefault yields a default pair when nothing matches, so comparing against that
            // default detects the no-match case.
            if (!contentTypePair.Equals(default(KeyValuePair<string, IEnumerable<string>>)))
                return contentTypePair.Value.FirstOrDefault();

            return null;
        }
    }
}
