// Stand-in for android.content.res.Resources, Configuration and AssetManager: the app's resources
// (ids from its generated Resource class), the screen's configuration (orientation, size, set by
// Android.Host.Phone on rotation) and the files under the app's Assets folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Host;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        /// <summary>
        /// The id of a resource by name and type ("drawable", "mipmap", "string"...), read from the
        /// app's Resource class (Resource.Drawable.ic_launcher...); 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defPackage != null && defPackage != Phone.Manifest.Package)
                return 0;
            foreach (var assembly in Phone.AppAssemblies)
            {
                foreach (var resource in assembly.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    var kind = resource.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, defType, StringComparison.OrdinalIgnoreCase));
                    var field = kind?.GetField(name, BindingFlags.Public | BindingFlags.Static);
                    if (field != null && field.FieldType == typeof(int))
                        return (int)field.GetValue(null);
                }
            }
            return 0;
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            Orientation = other.Orientation;
            ScreenWidthDp = other.ScreenWidthDp;
            ScreenHeightDp = other.ScreenHeightDp;
            DensityDpi = other.DensityDpi;
        }

        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public int ScreenWidthDp { get; set; }

        public int ScreenHeightDp { get; set; }

        public int DensityDpi { get; set; }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        /// <summary>A file under the app's Assets folder.</summary>
        public Stream Open(string fileName)
        {
            var path = Path.Combine(Phone.AppDirectory, "Assets", fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Android.Util
{
    /// <summary>Stand-in for android.util.DisplayMetrics: the screen's size in pixels and its density.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        /// <summary>The logical density (2.625 for 420 dpi).</summary>
        public float Density { get; set; }

        public int DensityDpi => (int)Math.Round(Density * 160);
    }
}
