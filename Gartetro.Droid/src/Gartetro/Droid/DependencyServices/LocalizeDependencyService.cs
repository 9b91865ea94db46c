/*
 * Maps the device's Android locale to a .NET culture, and applies a chosen culture to the calling
 * thread and as the default for threads that have not set their own.
 */
using System.Globalization;
using System.Threading;
using Gartetro.Utils;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.DependencyServices.LocalizeDependencyService))]

namespace Gartetro.Droid.DependencyServices
{
    public class LocalizeDependencyService : ILocalize
    {
        /// <summary>
        /// The device's language and region, such as da-DK; only the language when .NET does not
        /// know the pair.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToLanguageTag());
            }
            catch (CultureNotFoundException)
            {
                // Falls back to the bare language code, e.g. da from da-DK.
                return new CultureInfo(locale.Language);
            }
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            // These two cover threads that later start with no culture of their own, such as
            // thread-pool threads.
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }
}
