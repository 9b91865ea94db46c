// Stand-in for AndroidX Core's ContextCompat (AndroidX.Core.Content): permission checks and
// receiver registration that work the same on every Android version. Both go to the device
// through the context (its permission state and its broadcast receivers).
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>The receiver may get broadcasts from other apps.</summary>
        public const int ReceiverExported = 0x2;

        /// <summary>The receiver gets only the system's and the app's own broadcasts.</summary>
        public const int ReceiverNotExported = 0x4;

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, int flags)
        {
            return context.RegisterReceiver(receiver, filter, (ReceiverFlags)flags);
        }
    }
}
