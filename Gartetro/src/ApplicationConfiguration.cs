using System;
using Xamarin.Forms;

namespace Gartetro
{
    public class ApplicationConfiguration
    {
        public string DisplayedName { get; set; }
        /// <summary>
        /// The content page to open: the account's kept address, else DefaultUri.
        /// </summary>
        public Uri Uri { get; set; }
        public Uri DefaultUri { get; set; }
        public Uri SharedCallbackUri { get; set; }
        public string SharedCallbackUriParam { get; set; }
        public LaunchIndicatorStyle LaunchIndicatorStyle { get; set; }
        public StatusBarContentStyle StatusBarContentStyle { get; set; }
        public Color StatusBarBackgroundColor { get; set; }
        public string DisplayLanguage { get; set; }
        public bool ShowLoadingMessage { get; set; }
        public bool ShowVersionNumber { get; set; }
        public bool ShowPoweredBy { get; set; }
        public bool IsDevelopmentApp { get; set; }
        public Guid? AccountToken { get; set; }
        public Guid? AppToken { get; set; }
        public bool IsEnterprise { get; set; }
        public Uri ApiDomain { get; set; }
        public bool FacebookSharingEnabled { get; set; }
        public string ProviderReference { get; set; }
        public string PushProviderType { get; set; }

        /// <summary>
        /// A shared app serves many tenants: its default page only hands over to the tenant's own
        /// address through the shared callback, so the default host is not the app itself.
        /// </summary>
        public bool IsSharedApp => SharedCallbackUri != null;
    }
}
