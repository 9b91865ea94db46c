using Android.App;
using Android.Content;
using Gartetro.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.DependencyServices.LocalAuthenticationDependencyService))]

namespace Gartetro.Droid.DependencyServices
{
    public class LocalAuthenticationDependencyService : ILocalAuthenticationService
    {
        /// <summary>
        /// True when the device is locked with a PIN, pattern or password.
        /// </summary>
        public bool IsDeviceSecure()
        {
            var keyguardManager = (KeyguardManager)Application.Context.GetSystemService(Context.KeyguardService);
            return keyguardManager.IsDeviceSecure;
        }
    }
}
