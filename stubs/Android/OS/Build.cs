// Stand-in for android.os.Build: the device's model and Android version, set by the host
// (Android.Host.Phone.SetSdk, Phone.Model, Phone.Manufacturer).
namespace Android.OS
{
    public static class Build
    {
        public static string Model => Android.Host.Phone.Model;

        public static string Manufacturer => Android.Host.Phone.Manufacturer;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Android.Host.Phone.SdkInt;

            public static string Release => Android.Host.Phone.Release;
        }
    }

    /// <summary>The Android API levels, with their real numbers.</summary>
    public enum BuildVersionCodes
    {
        Gingerbread = 9,
        Honeycomb = 11,
        JellyBean = 16,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        Lollipop = 21,
        O = 26,
        P = 28,
        Q = 29,
        Tiramisu = 33
    }
}
