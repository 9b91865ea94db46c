/*
 * String constants naming analytics events and the parameter keys attached to them, so every
 * caller shares one spelling; each value equals its member name.
 */
namespace Gartetro.Core {
    public static class Event {
        public const string Launch = "Launch";
        public const string Logout = "Logout";
        public const string Login = "Login";
        public const string LoginError = "LoginError";
        public const string UrlNavigated = "UrlNavigated";
    }

    public static class Parameters {
        public const string ScreenName = "ScreenName";
        public const string Area = "Area";
        public const string Label = "Label";
        public const string Number = "Number";
    }
}
