// Stands in for the tenant's web app, the version API under ApiDomain and the delivery-report
// callbacks: one small HTTP/1.1 server on 127.0.0.1 that serves files from a folder, answers a
// status asked for in the path, and records every request with its body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>The local server (global namespace, so `LocalServer.Start(root)` reads as is).</summary>
public sealed class LocalServer
{
    /// <summary>One request as the server received it.</summary>
    public sealed class Request
    {
        public string Method { get; set; }
        public string Host { get; set; }
        /// <summary>The path with its query, e.g. /api/version?x=1.</summary>
        public string Path { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body { get; set; }

        public override string ToString() => $"{Method} {Host}{Path}" + (string.IsNullOrEmpty(Body) ? "" : " " + Body);
    }

    private readonly TcpListener _listener;
    private readonly string _root;
    private readonly List<Request> _requests = new List<Request>();

    private LocalServer(string rootFolder)
    {
        _root = Path.GetFullPath(rootFolder);
        _listener = new TcpListener(IPAddress.Loopback, 0);
    }

    /// <summary>http://127.0.0.1:PORT/</summary>
    public Uri Address { get; private set; }

    /// <summary>Every request so far, oldest first (a copy).</summary>
    public List<Request> Requests
    {
        get
        {
            lock (_requests)
            {
                return _requests.ToList();
            }
        }
    }

    /// <summary>Raised on the server's thread for each request, before it is answered.</summary>
    public event Action<Request> Received;

    /// <summary>Starts a server for the files under rootFolder/&lt;host&gt;/&lt;path&gt;.</summary>
    public static LocalServer Start(string rootFolder)
    {
        var server = new LocalServer(rootFolder);
        server._listener.Start();
        server.Address = new Uri($"http://127.0.0.1:{((IPEndPoint)server._listener.LocalEndpoint).Port}/");
        server.AcceptLoop();
        return server;
    }

    public void Stop()
    {
        _listener.Stop();
    }

    private async void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    var request = ReadRequest(stream);
                    if (request == null)
                        return;
                    lock (_requests)
                    {
                        _requests.Add(request);
                    }
                    Received?.Invoke(request);
                    bool close = Answer(stream, request);
                    if (close)
                        return;
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private static string ReadLine(Stream stream)
    {
        var bytes = new List<byte>();
        while (true)
        {
            int b = stream.ReadByte();
            if (b < 0)
                return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
            if (b == '\n')
                return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
            bytes.Add((byte)b);
        }
    }

    private static Request ReadRequest(Stream stream)
    {
        var line = ReadLine(stream);
        if (string.IsNullOrEmpty(line))
            return null;
        var parts = line.Split(' ');
        var request = new Request { Method = parts[0] };
        string target = parts.Length > 1 ? parts[1] : "/";
        string header;
        while (!string.IsNullOrEmpty(header = ReadLine(stream)))
        {
            int colon = header.IndexOf(':');
            if (colon > 0)
                request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
        }
        // Absolute-form (through a proxy) or origin-form with a Host header.
        if (Uri.TryCreate(target, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http"))
        {
            request.Host = absolute.Host;
            request.Path = absolute.PathAndQuery;
        }
        else
        {
            request.Host = request.Headers.TryGetValue("Host", out var host) ? host.Split(':')[0] : "";
            request.Path = target;
        }
        if (request.Headers.TryGetValue("Content-Length", out var length) && int.TryParse(length, out int count) && count > 0)
        {
            var body = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(body, read, count - read);
                if (n <= 0)
                    break;
                read += n;
            }
            request.Body = Encoding.UTF8.GetString(body, 0, read);
        }
        else if (request.Headers.TryGetValue("Transfer-Encoding", out var coding) && coding.Contains("chunked", StringComparison.OrdinalIgnoreCase))
        {
            // A body of unknown length (as HttpClient posts JSON) comes in chunks: hex size, data, CRLF; size 0 and trailers end it.
            var body = new MemoryStream();
            int size;
            while ((size = Convert.ToInt32((ReadLine(stream) ?? "0").Split(';')[0].Trim(), 16)) > 0)
            {
                var chunk = new byte[size];
                stream.ReadExactly(chunk);
                body.Write(chunk);
                ReadLine(stream);
            }
            while (!string.IsNullOrEmpty(ReadLine(stream)))
            {
            }
            request.Body = Encoding.UTF8.GetString(body.ToArray());
        }
        return request;
    }

    private bool Answer(Stream stream, Request request)
    {
        bool close = request.Headers.TryGetValue("Connection", out var connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase);
        string path = Uri.UnescapeDataString(request.Path.Split('?')[0]);

        if (path.StartsWith("/status/") && int.TryParse(path.Substring("/status/".Length).Trim('/'), out int code))
        {
            Write(stream, code, System.Text.RegularExpressions.Regex.Replace(((HttpStatusCode)code).ToString(), "(?<=[a-z])(?=[A-Z])", " "), "text/plain", Encoding.UTF8.GetBytes(code.ToString()), null, request.Method == "HEAD", close);
            return close;
        }

        if (request.Method == "POST" || request.Method == "PUT")
        {
            Write(stream, 200, "OK", "application/json", Encoding.UTF8.GetBytes("\"ok\""), null, false, close);
            return close;
        }

        string file = Path.GetFullPath(Path.Combine(_root, request.Host, path.TrimStart('/')));
        if (Directory.Exists(file))
            file = Path.Combine(file, "index.html");
        if ((request.Method != "GET" && request.Method != "HEAD") || !file.StartsWith(_root) || !File.Exists(file))
        {
            Write(stream, 404, "Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"), null, request.Method == "HEAD", close);
            return close;
        }

        string disposition = null;
        var relative = Path.GetRelativePath(Path.Combine(_root, request.Host), file).Replace('\\', '/');
        if (relative.StartsWith("download/") || relative.Contains("/download/"))
            disposition = $"attachment; filename=\"{Path.GetFileName(file)}\"";
        Write(stream, 200, "OK", ContentType(file), File.ReadAllBytes(file), disposition, request.Method == "HEAD", close);
        return close;
    }

    private static void Write(Stream stream, int code, string reason, string contentType, byte[] body, string disposition, bool headOnly, bool close)
    {
        var head = new StringBuilder();
        head.Append($"HTTP/1.1 {code} {reason}\r\n");
        head.Append($"Content-Type: {contentType}\r\n");
        head.Append($"Content-Length: {body.Length}\r\n");
        if (disposition != null)
            head.Append($"Content-Disposition: {disposition}\r\n");
        if (close)
            head.Append("Connection: close\r\n");
        head.Append("\r\n");
        var bytes = Encoding.UTF8.GetBytes(head.ToString());
        stream.Write(bytes, 0, bytes.Length);
        if (!headOnly)
            stream.Write(body, 0, body.Length);
        stream.Flush();
    }

    private static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".html":
            case ".htm": return "text/html; charset=utf-8";
            case ".js": return "application/javascript";
            case ".css": return "text/css";
            case ".json": return "application/json";
            case ".txt": return "text/plain";
            case ".png": return "image/png";
            case ".jpg":
            case ".jpeg": return "image/jpeg";
            case ".gif": return "image/gif";
            case ".svg": return "image/svg+xml";
            case ".pdf": return "application/pdf";
            case ".zip": return "application/zip";
            case ".apk": return "application/vnd.android.package-archive";
            case ".mp4": return "video/mp4";
            default: return "application/octet-stream";
        }
    }
}
