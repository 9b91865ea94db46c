/*
 * Keeps the signed-in state, the push permission and the display language in CrossSettings, keyed
 * by the property names, so they last across app starts. Login writes all three values, while
 * TogglePush writes only the push flag, even when the user is logged out. LogOut removes the keys,
 * so the getters fall back to false, false and null. Each getter reads the store on every call;
 * nothing is cached.
 */
using Plugin.Settings;

namespace Gartetro.Handler
{
    /// <summary>
    /// The web page's user: logged in or out, whether push is allowed and the display language,
    /// kept across starts.
    /// </summary>
    public static class UserHandler
    {
        public static bool IsLoggedIn => CrossSettings.Current.GetValueOrDefault(nameof(IsLoggedIn), false);
        public static bool AllowPush => CrossSettings.Current.GetValueOrDefault(nameof(AllowPush), false);
        public static string UserDisplayLanguage => CrossSettings.Current.GetValueOrDefault<string>(nameof(UserDisplayLanguage), null);

        public static void Login(bool allowPush, string displayLanguage)
        {
            CrossSettings.Current.AddOrUpdateValue(nameof(IsLoggedIn), true);
            CrossSettings.Current.AddOrUpdateValue(nameof(AllowPush), allowPush);
            CrossSettings.Current.AddOrUpdateValue(nameof(UserDisplayLanguage), displayLanguage);
        }

        public static void LogOut()
        {
            CrossSettings.Current.Remove(nameof(IsLoggedIn));
            CrossSettings.Current.Remove(nameof(AllowPush));
            CrossSettings.Current.Remove(nameof(UserDisplayLanguage));
        }

        public static void TogglePush(bool enabled)
        {
            CrossSettings.Current.AddOrUpdateValue(nameof(AllowPush), enabled);
        }
    }
}
