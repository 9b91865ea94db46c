/*
 * Chooses and applies the UI culture for app resources and for the platform localizer. Initialize
 * passes the user's stored display language to TrySetCulture. TrySetCulture uses the given name,
 * or the current UI language when the name is null. If creating that culture throws, it falls back
 * to the device culture when its language is "en" or "da", and otherwise to the configured display
 * language.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Gartetro.Handler;
using Gartetro.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
namespace Gartetro.Utils
{
	public static class LocaleUtility
    {
        static readonly List<string> _allowedLanguages = new List<string>() { "en", "da" };

        public static void Initialize()
        {
            var culture = UserHandler.UserDisplayLanguage;
            TrySetCulture(culture);
        }

        public static void TrySetCulture(string cultureName)
        {
            CultureInfo locale;
            try
            {
                if (cultureName == null) cultureName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                locale = new CultureInfo(cultureName);
            }
            catch
            {
                var deviceCulture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                if(_allowedLanguages.Contains(deviceCulture.TwoLetterISOLanguageName))
                {
                    locale = deviceCulture;
                }
                else
                {
                    var cultureInfo = GartetroApplication.Current.ConfigurationInfo.DisplayLanguage;
                    locale = new CultureInfo(cultureInfo);
                }
            }

            if(locale != null)
            {
                AppResources.Culture = locale;
                DependencyService.Get<ILocalize>().SetLocale(locale);
            }
        }

        /// <summary>
        /// Parses a JSON string array. Any parse failure is reported to App Center and yields an
        /// empty list instead of throwing.
        /// </summary>
        public static IEnumerable<string> GetListValue(string value)
        {
            IEnumerable<string> columnChoices;
            try
            {
                columnChoices = JsonConvert.DeserializeObject<List<string>>(value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                columnChoices = new List<string>();
            }
            return columnChoices;
        }
    }
}
