/*
 * A manifest-registered, non-exported receiver for location provider changes. It reads whether the
 * GPS and network providers are enabled and raises the app's LocationProviderChanged event.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Gartetro.Models;

namespace Gartetro.Droid.Utils.Broadcast
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "android.location.PROVIDERS_CHANGED" })]
    public class LocationProviderChangedReceiver : BroadcastReceiver
    {
        static string TAG = "LocationProviderChanged>>>";

        bool isGpsEnabled;
        bool isNetworkEnabled;
        public LocationProviderChangedReceiver()
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var locMgr = (LocationManager)context.GetSystemService(Context.LocationService);

            isGpsEnabled = locMgr.IsProviderEnabled(LocationManager.GpsProvider);
            isNetworkEnabled = locMgr.IsProviderEnabled(LocationManager.NetworkProvider);

            var events = GartetroApplication.Current.ApplicationEvents;

            // The event model is filled with the GPS state only; the network state is read into
            // its field but is not passed on.
            events.LocationProviderChanged(new LocationChangedModel()
            {
                IsGpsEnabled = isGpsEnabled,
            });
        }
    }
}
