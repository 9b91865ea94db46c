/*
 * Registers the platform constants, app info and local authentication interfaces with
 * DependencyService, so that later Get calls can resolve them.
 */
using Gartetro.Core.Interfaces;
using Xamarin.Forms;
namespace Gartetro.Core
{
    public static class Dependencies
    {
        public static void Register()
        {
            DependencyService.Register<IPlatformConstants>();
            DependencyService.Register<IAppInfo>();
            DependencyService.Register<ILocalAuthenticationService>();
        }
    }
}
