// Stand-in for android.location.LocationManager: whether location and its providers are on. The
// person switches GPS in the device's quick settings (Android.Host.Phone.SetGps), and Android then
// broadcasts ProvidersChangedAction.
namespace Android.Locations
{
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";
        public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

        internal LocationManager()
        {
        }

        /// <summary>The device's location switch (API 28).</summary>
        public bool IsLocationEnabled => Android.Host.Phone.GpsEnabled || Android.Host.Phone.NetworkLocationEnabled;

        public bool IsProviderEnabled(string provider)
        {
            switch (provider)
            {
                case GpsProvider:
                    return Android.Host.Phone.GpsEnabled;
                case NetworkProvider:
                    return Android.Host.Phone.NetworkLocationEnabled;
                case PassiveProvider:
                    return true;
                default:
                    throw new Java.Lang.IllegalArgumentException($"provider \"{provider}\" does not exist");
            }
        }
    }
}
