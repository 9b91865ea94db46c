// Stand-in for android.webkit.URLUtil and MimeTypeMap: file names for downloads and the MIME types
// of file extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.Webkit
{
    public static class URLUtil
    {
        /// <summary>
        /// The file name a download is saved under: the Content-Disposition's file name, else the last
        /// segment of the URL's path, else "downloadfile"; with an extension from the MIME type when
        /// it has none (".bin" when that is unknown too).
        /// </summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            string name = null;
            if (!string.IsNullOrEmpty(contentDisposition))
            {
                var match = Regex.Match(contentDisposition, "filename\\s*=\\s*(\"([^\"]*)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
                if (match.Success)
                    name = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
            }
            if (string.IsNullOrEmpty(name) && url != null)
            {
                var path = url.Split('#')[0].Split('?')[0];
                int slash = path.LastIndexOf('/');
                name = Uri.UnescapeDataString(slash >= 0 ? path.Substring(slash + 1) : path);
            }
            if (!string.IsNullOrEmpty(name))
                name = name.Substring(Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\')) + 1);
            if (string.IsNullOrEmpty(name))
                name = "downloadfile";
            if (!name.Contains('.'))
            {
                var extension = mimeType == null ? null : MimeTypeMap.Singleton.GetExtensionFromMimeType(mimeType.Split(';')[0].Trim().ToLowerInvariant());
                if (extension == null && mimeType != null && mimeType.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                    extension = mimeType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase) ? "html" : "txt";
                name += "." + (extension ?? "bin");
            }
            return name;
        }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known here; Android's MimeTypeMap holds far more, so other
        /// types get null from both lookups and GuessFileName falls back to txt or bin.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["html"] = "text/html", ["htm"] = "text/html", ["txt"] = "text/plain", ["css"] = "text/css",
            ["csv"] = "text/comma-separated-values", ["xml"] = "text/xml", ["js"] = "application/javascript",
            ["json"] = "application/json", ["pdf"] = "application/pdf", ["zip"] = "application/zip",
            ["apk"] = "application/vnd.android.package-archive", ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["gif"] = "image/gif",
            ["bmp"] = "image/bmp", ["webp"] = "image/webp", ["svg"] = "image/svg+xml",
            ["mp3"] = "audio/mpeg", ["wav"] = "audio/x-wav", ["mp4"] = "video/mp4", ["3gp"] = "video/3gpp",
            ["webm"] = "video/webm", ["ics"] = "text/calendar", ["vcf"] = "text/x-vcard"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension, out var type) ? type : null;

        public string GetExtensionFromMimeType(string mimeType) =>
            Types.FirstOrDefault(t => t.Value == mimeType).Key;

        /// <summary>The extension of the URL's file name ("" when it has none or is not plain).</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";
            var path = url.Split('#')[0].Split('?')[0];
            var name = path.Substring(path.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            if (dot < 0 || !Regex.IsMatch(name, "^[a-zA-Z_0-9\\.\\-\\(\\)\\%]+$"))
                return "";
            return name.Substring(dot + 1);
        }
    }
}
