// Stand-in for AndroidX Core's FileProvider (AndroidX.Core.Content): shares the app's files with
// other apps as content:// URIs. The authority must be one the app's manifest declares
// (Android.Host.Phone.Manifest.ProviderAuthorities); the file must lie under one of the roots of the
// provider's paths (Resources/xml/file_paths.xml), and the URI is
// content://<authority>/<root name>/<path below that root>.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Android.Host.Phone.Manifest.ProviderAuthorities.Contains(authority))
                throw new Java.Lang.IllegalArgumentException($"Couldn't find meta-data for provider with authority {authority}");

            var path = Path.GetFullPath(file.AbsolutePath);
            string bestName = null;
            string bestRoot = null;
            foreach (var (name, root) in GetRoots())
            {
                var rootPath = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if ((path + Path.DirectorySeparatorChar).StartsWith(rootPath, StringComparison.Ordinal) && (bestRoot == null || rootPath.Length > bestRoot.Length))
                {
                    bestName = name;
                    bestRoot = rootPath;
                }
            }
            if (bestRoot == null)
                throw new Java.Lang.IllegalArgumentException($"Failed to find configured root that contains {path}");

            var relative = path.Length > bestRoot.Length ? path.Substring(bestRoot.Length) : "";
            var encoded = string.Join("/", relative.Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
            return Android.Net.Uri.Parse($"content://{authority}/{Uri.EscapeDataString(bestName)}/{encoded}");
        }

        /// <summary>The file behind one of the provider's content URIs (what an app it granted writes to).</summary>
        internal static string GetFileForUri(Android.Net.Uri uri)
        {
            var parts = uri.Path.TrimStart('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var root = GetRoots().First(r => r.Name == parts[0]).Root;
            return Path.Combine(new[] { root }.Concat(parts.Skip(1)).ToArray());
        }

        // The roots named in the app's file_paths.xml, each with the folder it stands for.
        private static (string Name, string Root)[] GetRoots()
        {
            var pathsFile = Path.Combine(Android.Host.Phone.AppDirectory, "Resources", "xml", "file_paths.xml");
            return XDocument.Load(pathsFile).Root.Elements()
                .Select(element => (Name: (string)element.Attribute(AndroidNs + "name") ?? (string)element.Attribute("name"),
                                    Base: GetBaseFolder(element.Name.LocalName),
                                    Sub: (string)element.Attribute(AndroidNs + "path") ?? (string)element.Attribute("path") ?? ""))
                .Where(root => root.Base != null)
                .Select(root => (root.Name, Path.Combine(root.Base, root.Sub)))
                .ToArray();
        }

        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static string GetBaseFolder(string kind)
        {
            switch (kind)
            {
                case "root-path":
                    return "/";
                case "external-path":
                    return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                default:
                    return null;
            }
        }
    }
}
