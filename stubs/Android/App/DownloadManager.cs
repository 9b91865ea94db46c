// Stand-in for android.app.DownloadManager: downloads a URI for real on a background thread
// (through the in-process HttpClient, so `.example` hosts reach the local server), with the
// request's headers, into the folder asked for on shared storage; then broadcasts
// ActionDownloadComplete with ExtraDownloadId. Downloads are kept in Android.Host.Phone.Downloads
// and reported (area "download").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Database;
using Android.Host;

namespace Android.App
{
    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";
        public const string ColumnId = "_id";
        public const string ColumnTitle = "title";
        public const string ColumnUri = "uri";
        public const string ColumnLocalUri = "local_uri";
        public const string ColumnStatus = "status";
        public const string ColumnReason = "reason";
        public const string ColumnTotalSizeBytes = "total_size";
        public const string ColumnBytesDownloadedSoFar = "bytes_so_far";
        public const string ColumnMediaType = "media_type";

        private static readonly string[] Columns = { ColumnId, ColumnTitle, ColumnUri, ColumnLocalUri, ColumnStatus, ColumnReason, ColumnTotalSizeBytes, ColumnBytesDownloadedSoFar, ColumnMediaType };

        private static long _lastId;

        internal DownloadManager()
        {
        }

        /// <summary>Starts the download; returns its id.</summary>
        public long Enqueue(Request request)
        {
            var uri = request.Uri;
            // Here the scheme is checked in Enqueue; on Android, the Request constructor already
            // throws this exception for a non-HTTP URI.
            if (uri.Scheme != "http" && uri.Scheme != "https")
                throw new Java.Lang.IllegalArgumentException($"Can only download HTTP/HTTPS URIs: {uri}");
            var download = new Download(System.Threading.Interlocked.Increment(ref _lastId), request);
            lock (Phone.Downloads)
            {
                Phone.Downloads.Add(download);
            }
            Phone.Report("download", $"enqueued {download.Id} {uri} -> {request.Destination ?? "(no destination)"}");
            Android.OS.Looper.MainLooper.OperationStarted();
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    await download.RunAsync();
                }
                finally
                {
                    Android.OS.Looper.MainLooper.OperationCompleted();
                }
            });
            return download.Id;
        }

        public ICursor InvokeQuery(Query query)
        {
            var cursor = new MatrixCursor(Columns);
            List<Download> downloads;
            lock (Phone.Downloads)
            {
                downloads = Phone.Downloads.Where(d => query.Ids == null || query.Ids.Contains(d.Id)).ToList();
            }
            foreach (var d in downloads)
            {
                cursor.AddRow(new object[] { d.Id, d.Request.Title, d.Request.Uri.ToString(), d.LocalUri, (int)d.Status, d.Reason, d.TotalBytes, d.BytesSoFar, d.MediaType });
            }
            return cursor;
        }

        public class Request : Java.Lang.Object
        {
            private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

            public Request(Android.Net.Uri uri)
            {
                if (uri == null)
                    throw new Java.Lang.IllegalArgumentException("uri is null");
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }

            public string Title { get; private set; }

            /// <summary>The file the download is written to, or null for the device's own cache.</summary>
            public string Destination { get; private set; }

            public DownloadVisibility NotificationVisibility { get; private set; }

            public bool ScannedByMediaScanner { get; private set; }

            public IReadOnlyList<KeyValuePair<string, string>> Headers => _headers;

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Request AddRequestHeader(string header, string value)
            {
                if (header == null)
                    throw new Java.Lang.NullPointerException("header cannot be null");
                if (header.Contains(":"))
                    throw new Java.Lang.IllegalArgumentException("header may not contain ':'");
                _headers.Add(new KeyValuePair<string, string>(header, value ?? ""));
                return this;
            }

            /// <summary>
            /// This stub only records the flag; on Android, the media scanner indexes the finished
            /// file.
            /// </summary>
            public void AllowScanningByMediaScanner()
            {
                ScannedByMediaScanner = true;
            }

            /// <summary>
            /// Only recorded here: this stub shows no system notification for any visibility, while
            /// Android shows one for both values defined.
            /// </summary>
            public Request SetNotificationVisibility(DownloadVisibility visibility)
            {
                NotificationVisibility = visibility;
                return this;
            }

            /// <summary>A file under the public folder of the type (such as Environment.DirectoryDownloads).</summary>
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                var folder = Android.OS.Environment.GetExternalStoragePublicDirectory(dirType);
                // The result of Mkdirs is ignored in this stub, unlike Android, which throws
                // IllegalStateException when the folder is not a directory or cannot be made.
                if (!folder.Exists())
                    folder.Mkdirs();
                Destination = Path.Combine(folder.AbsolutePath, subPath);
                return this;
            }
        }

        public class Query : Java.Lang.Object
        {
            internal long[] Ids { get; private set; }

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }

        /// <summary>One download: its state, as the query columns give it.</summary>
        public sealed class Download
        {
            internal Download(long id, Request request)
            {
                Id = id;
                Request = request;
            }

            public long Id { get; }

            public Request Request { get; }

            public DownloadStatus Status { get; private set; } = DownloadStatus.Pending;

            public int Reason { get; private set; }

            public long TotalBytes { get; private set; } = -1;

            public long BytesSoFar { get; private set; }

            public string MediaType { get; private set; }

            /// <summary>The file written, as a file:// URI; null until it is there.</summary>
            public string LocalUri { get; private set; }

            public string LocalPath { get; private set; }

            internal async System.Threading.Tasks.Task RunAsync()
            {
                Status = DownloadStatus.Running;
                try
                {
                    using (var client = new HttpClient(new HttpClientHandler { UseCookies = false }))
                    using (var message = new HttpRequestMessage(HttpMethod.Get, Phone.RequestUri(new Uri(Request.Uri.ToString()))))
                    {
                        foreach (var header in Request.Headers)
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        using (var response = await client.SendAsync(message))
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                Reason = (int)response.StatusCode;
                                Status = DownloadStatus.Failed;
                                Phone.Report("download", $"failed {Id} (HTTP {Reason})");
                            }
                            else
                            {
                                // The whole body is read at once, so BytesSoFar goes straight from
                                // 0 to the total and TotalBytes stays -1 while running. Android
                                // updates both as data arrives.
                                var bytes = await response.Content.ReadAsByteArrayAsync();
                                var path = UniquePath(Request.Destination ?? Path.Combine(Phone.DataDirectory, "downloads", Path.GetFileName(Request.Uri.Path ?? "download")));
                                Directory.CreateDirectory(Path.GetDirectoryName(path));
                                File.WriteAllBytes(path, bytes);
                                TotalBytes = BytesSoFar = bytes.Length;
                                MediaType = response.Content.Headers.ContentType?.MediaType;
                                LocalPath = path;
                                LocalUri = "file://" + path;
                                Status = DownloadStatus.Successful;
                                Phone.Report("download", $"completed {Id} {path} ({bytes.Length} bytes)");
                            }
                        }
                    }
                }
                catch (Exception exception) when (exception is HttpRequestException || exception is IOException || exception is System.Threading.Tasks.TaskCanceledException)
                {
                    Reason = 1000;
                    Status = DownloadStatus.Failed;
                    Phone.Report("download", $"failed {Id} ({exception.Message})");
                }
                var complete = new Android.Content.Intent(ActionDownloadComplete);
                complete.PutExtra(ExtraDownloadId, Id);
                complete.SetPackage(Phone.Manifest.Package);
                Phone.SendBroadcast(complete);
            }

            /// <summary>As DownloadManager does, "name-1.ext" when "name.ext" is there already.</summary>
            private static string UniquePath(string path)
            {
                if (!File.Exists(path))
                    return path;
                var folder = Path.GetDirectoryName(path);
                var name = Path.GetFileNameWithoutExtension(path);
                var extension = Path.GetExtension(path);
                for (int i = 1; ; i++)
                {
                    var candidate = Path.Combine(folder, $"{name}-{i}{extension}");
                    if (!File.Exists(candidate))
                        return candidate;
                }
            }
        }
    }

    /// <summary>
    /// Android also has Paused (4); this stub never pauses a download, so that value is not
    /// defined.
    /// </summary>
    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Successful = 8,
        Failed = 16
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1
    }
}
