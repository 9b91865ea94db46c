using System;
using Plugin.Settings;

namespace Gartetro.Handler
{
    public static class AccountHandler
    {
        const string AccountUriKey = "AccountUri";

        /// <summary>
        /// The tenant address kept for the account, or defaultUri when none (or no valid one) is kept.
        /// </summary>
        public static Uri GetAccountUri(Uri defaultUri)
        {
            var kept = CrossSettings.Current.GetValueOrDefault<string>(AccountUriKey, null);
            return Uri.TryCreate(kept, UriKind.Absolute, out var uri) ? uri : defaultUri;
        }
    }
}
