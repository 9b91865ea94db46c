/*
 * Supplies this app's App Center secret and domain prefix through IPlatformConstants, registered
 * with the Xamarin.Forms dependency service so shared code can resolve it.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Normal.Droid.PlatformConstants))]

namespace Normal.Droid
{
    public struct PlatformConstants : Gartetro.Core.Interfaces.IPlatformConstants
    {
        public const string _appCenterSecret = "YOUR_APPCENTER_SECRET";
        public const string _domainPrefix = "normal";

        public string AppCenterSecret => _appCenterSecret;

        public string DomainPrefix => _domainPrefix;
    }
}
