// Stand-in for android.os.PowerManager: whether the app is exempt from battery optimisation, a
// setting the person changes in the device's settings (Android.Host.Phone.IgnoringBatteryOptimizations).
namespace Android.OS
{
    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager()
        {
        }

        public bool IsIgnoringBatteryOptimizations(string packageName) => packageName == Android.Host.Phone.Manifest.Package && Android.Host.Phone.IgnoringBatteryOptimizations;
    }
}
