// Stand-in for Google Play services' availability check (Android.Gms.Common: GoogleApiAvailability
// and ConnectionResult). Whether Play services are present and up to date is the device's state:
// the host sets it (Android.Host.Phone.GooglePlayServicesStatus, Success unless told otherwise).
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public virtual int IsGooglePlayServicesAvailable(Context context) => Android.Host.Phone.GooglePlayServicesStatus;

        /// <summary>True for the errors a person can fix (install, update or enable Play services).</summary>
        public virtual bool IsUserResolvableError(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceMissing
                || errorCode == ConnectionResult.ServiceVersionUpdateRequired
                || errorCode == ConnectionResult.ServiceDisabled
                || errorCode == ConnectionResult.ServiceInvalid;
        }

        public virtual string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success:
                    return "SUCCESS";
                case ConnectionResult.ServiceMissing:
                    return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired:
                    return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled:
                    return "SERVICE_DISABLED";
                case ConnectionResult.ServiceInvalid:
                    return "SERVICE_INVALID";
                default:
                    return $"UNKNOWN_ERROR_CODE({errorCode})";
            }
        }
    }
}
