/*
 * Builds the app configuration from the bundled defaults.json asset and applies its status bar
 * settings to the launching activity's window. ComposeConfiguration runs first and is static: it
 * reads the asset as a flat string dictionary, fills in defaults for optional keys and returns an
 * ApplicationConfiguration. That object is then passed to the constructor, which hands it to the
 * base application, styles the window from it, and initializes locale support last.
 */
using Android.App;
using Android.Content.Res;
using Android.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

namespace Gartetro.Droid
{
    public class DroidApplication : GartetroApplication
    {
        /// <summary>
        /// Missing required keys (DisplayedName, ContentPage, LaunchIndicatorStyle,
        /// StatusBarContentStyle, StatusBarBackgroundColor) throw from the dictionary indexer. A
        /// malformed ContentPage, ApiDomain, SharedCallbackUrl or token Guid also throws, so the
        /// asset must be well formed.
        /// </summary>
        public static ApplicationConfiguration ComposeConfiguration(AssetManager assets)
        {
            var applicationConfigFileStream = assets.Open("defaults.json");
            var configurationDictionary = DroidApplication.DeserializeFromStream(applicationConfigFileStream);

            var displayedName = configurationDictionary["DisplayedName"];
            var defaultUriString = configurationDictionary["ContentPage"];
            // An unrecognized enum name leaves the enum's default value rather than failing.
            Enum.TryParse(configurationDictionary["LaunchIndicatorStyle"], out LaunchIndicatorStyle launchIndicatorStyle);
            Enum.TryParse(configurationDictionary["StatusBarContentStyle"], out StatusBarContentStyle statusBarContentStyle);
            var statusBarBackgroundColor = Color.FromHex(configurationDictionary["StatusBarBackgroundColor"]);

            var displayLanguageString = "en-gb";
            if (configurationDictionary.ContainsKey("DisplayLanguage"))
            {
                displayLanguageString = configurationDictionary["DisplayLanguage"].ToLower();
            }

            // Each optional flag below starts from its own default and is overridden only when its
            // key exists.
            bool showLoadingMessage = false;
            if (configurationDictionary.ContainsKey("ShowLoadingMessage"))
            {
                bool.TryParse(configurationDictionary["ShowLoadingMessage"], out showLoadingMessage);
            }

            bool showPoweredBy = true;
            if (configurationDictionary.ContainsKey("ShowPoweredBy"))
            {
                // bool.TryParse writes false when the text is not a boolean, so a present but
                // invalid value gives false even where the default is true. Example: ShowPoweredBy
                // set to "yes" yields false, while an absent key keeps true.
                bool.TryParse(configurationDictionary["ShowPoweredBy"], out showPoweredBy);
            }

            bool isDevelopmentApp = false;
            if (configurationDictionary.ContainsKey("IsDevelopmentApp"))
            {
                bool.TryParse(configurationDictionary["IsDevelopmentApp"], out isDevelopmentApp);
            }

            bool showVersionNumber = true;
            if (configurationDictionary.ContainsKey("ShowVersionNumber"))
            {
                bool.TryParse(configurationDictionary["ShowVersionNumber"], out showVersionNumber);
            }

            var defaultUri = new Uri(defaultUriString);
            // Uri is whatever AccountHandler derives from the default page, while DefaultUri keeps
            // the ContentPage value as read.
            var uri = Handler.AccountHandler.GetAccountUri(defaultUri);

            Uri apiDomain = null;
            if (configurationDictionary.ContainsKey("ApiDomain"))
            {
                apiDomain = new Uri(configurationDictionary["ApiDomain"]);
            }
            // This can be null only when ApiDomain is absent, since the Uri constructor either
            // returns an instance or throws. In that case a built-in default domain is used.
            if (apiDomain == null)
            {
                apiDomain = new Uri("https://api.mobileplatform.example");
            }

            Uri sharedCallbackUri = null;
            if (configurationDictionary.ContainsKey("SharedCallbackUrl"))
            {
                sharedCallbackUri = new Uri(configurationDictionary["SharedCallbackUrl"]);
            }

            string sharedCallbackUriParam = null;
            if (configurationDictionary.ContainsKey("SharedCallbackUriParam"))
            {
                sharedCallbackUriParam = configurationDictionary["SharedCallbackUriParam"];
            }

            bool facebookSharingEnabled = false;
            if (configurationDictionary.ContainsKey("FacebookSharingEnabled"))
            {
                bool.TryParse(configurationDictionary["FacebookSharingEnabled"], out facebookSharingEnabled);
            }

            string providerReference = null;
            if (configurationDictionary.ContainsKey("ProviderReference"))
            {
                providerReference = configurationDictionary["ProviderReference"];
            }

            string pushProviderType = null;
            if (configurationDictionary.ContainsKey("PushProviderType"))
            {
                pushProviderType = configurationDictionary["PushProviderType"];
            }

            bool isEnterprise = false;
            if (configurationDictionary.ContainsKey("IsEnterprise"))
            {
                bool.TryParse(configurationDictionary["IsEnterprise"], out isEnterprise);
            }

            Guid? accountToken = null;
            if (configurationDictionary.ContainsKey("AccountToken"))
            {
                // Guid.Parse throws on malformed text, so unlike the boolean keys a bad token
                // aborts the whole composition.
                accountToken = Guid.Parse(configurationDictionary["AccountToken"]);
            }

            Guid? appToken = null;
            if (configurationDictionary.ContainsKey("AppToken"))
            {
                appToken = Guid.Parse(configurationDictionary["AppToken"]);
            }

            var applicationConfiguration = new ApplicationConfiguration
            {
                DisplayedName = displayedName,
                Uri = uri,
                DefaultUri = defaultUri,
                SharedCallbackUri = sharedCallbackUri,
                SharedCallbackUriParam = sharedCallbackUriParam,
                LaunchIndicatorStyle = launchIndicatorStyle,
                StatusBarContentStyle = statusBarContentStyle,
                StatusBarBackgroundColor = statusBarBackgroundColor,
                DisplayLanguage = displayLanguageString,
                ShowLoadingMessage = showLoadingMessage,
                ShowVersionNumber = showVersionNumber,
                ShowPoweredBy = showPoweredBy,
                IsDevelopmentApp = isDevelopmentApp,
                AccountToken = accountToken,
                AppToken = appToken,
                IsEnterprise = isEnterprise,
                ApiDomain = apiDomain,
                FacebookSharingEnabled = facebookSharingEnabled,
                ProviderReference = providerReference,
                PushProviderType = pushProviderType
            };

            return applicationConfiguration;
        }

        /// <summary>
        /// Takes the configuration returned by ComposeConfiguration and the activity whose window
        /// gets styled.
        /// </summary>
        public DroidApplication(ApplicationConfiguration configuration, Activity activity) : base(configuration)
        {
            var window = activity.Window;
            // Clearing TranslucentStatus and adding DrawsSystemBarBackgrounds lets the window
            // paint its own status bar color. Without them, SetStatusBarColor has no visible
            // effect. Fullscreen is cleared so the bar is shown at start.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.ClearFlags(WindowManagerFlags.Fullscreen);

            // A Dark content style adds LightStatusBar, which makes the system draw dark icons
            // suited to a light bar. Any other style leaves the existing flags as they are rather
            // than clearing the flag.
            var statusBarContentColorWhite = configuration.StatusBarContentStyle == StatusBarContentStyle.Dark;
            var systemUiFlagSetting = window.DecorView.SystemUiVisibility;
            if (statusBarContentColorWhite)
            {
                systemUiFlagSetting |= SystemUiFlags.LightStatusBar;
                window.DecorView.SystemUiVisibility = systemUiFlagSetting;
            }

            var statusBarBackgroundColor = configuration.StatusBarBackgroundColor.ToAndroid();
            window.SetStatusBarColor(statusBarBackgroundColor);

            Gartetro.Utils.LocaleUtility.Initialize();
        }

        /// <summary>
        /// Expects a single flat JSON object. Disposing the readers also closes the asset stream.
        /// </summary>
        private static Dictionary<string, string> DeserializeFromStream(Stream stream)
        {
            var serializer = new JsonSerializer();

            using (var sr = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<Dictionary<string, string>>(jsonTextReader);
            }
        }
    }
}
