// Stand-in for java.io.File: a path on the device's storage, backed by the host's file system.
using System.Collections.Generic;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>Files to delete when the app's process ends (DeleteOnExit).</summary>
        private static readonly List<string> _deleteOnExit = new List<string>();

        private static int _tempCounter;

        /// <summary>An empty path is allowed, as in Java, and resolves to the working folder.</summary>
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path.Length == 0 ? "." : path);
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);

        public long Length() => System.IO.File.Exists(AbsolutePath) ? new System.IO.FileInfo(AbsolutePath).Length : 0;

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        /// <summary>Creates a new empty file in the folder (the system's temp folder when null).</summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            if (prefix == null || prefix.Length < 3)
                throw new Java.Lang.IllegalArgumentException("Prefix string too short");
            var folder = directory?.AbsolutePath ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(folder);
            while (true)
            {
                var number = (System.Environment.TickCount64 + System.Threading.Interlocked.Increment(ref _tempCounter)) & 0x7fffffff;
                var path = System.IO.Path.Combine(folder, prefix + number + (suffix ?? ".tmp"));
                try
                {
                    using (new System.IO.FileStream(path, System.IO.FileMode.CreateNew))
                    {
                    }
                    return new File(path);
                }
                catch (System.IO.IOException) when (System.IO.File.Exists(path))
                {
                }
            }
        }

        public void DeleteOnExit()
        {
            lock (_deleteOnExit)
            {
                _deleteOnExit.Add(AbsolutePath);
            }
        }

        /// <summary>The app's process ends: files marked with DeleteOnExit go.</summary>
        internal static void DeleteMarkedFiles()
        {
            lock (_deleteOnExit)
            {
                foreach (var path in _deleteOnExit)
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                _deleteOnExit.Clear();
            }
        }

        public override string ToString() => AbsolutePath;
    }
}
