/*
 * Enums for the app's OS and for the kind of push token.
 */
namespace Gartetro.Models
{
    public enum NativeAppOS
    {
        iOS,
        Android
    }

    public enum PushTokenType
    {
        iOS,
        Android,
        Web,
        iOSDebug
    }
}
