/*
 * Exposes platform-supplied constants from an implementation resolved once; each property yields
 * null if that resolution returned null.
 */
using Gartetro.Core.Interfaces;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class PlatformConstantsUtility
    {
        static readonly IPlatformConstants platform = DependencyService.Get<IPlatformConstants>();
        public static string AppCenterSecret => platform?.AppCenterSecret;

        public static string DomainPrefix => platform?.DomainPrefix;
    }
}
