// Stand-in for Firebase's FirebaseApp (Firebase namespace): the app's connection to its Firebase
// project. As on Android, the default app is set up when the process starts, so Instance is there
// from the first call; InitializeApp hands back that same app.
using Android.Content;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        private static readonly FirebaseApp _default = new FirebaseApp();

        public static FirebaseApp Instance => _default;

        public static FirebaseApp InitializeApp(Context context)
        {
            Android.Host.Phone.Report("firebase", "app initialized");
            return _default;
        }

        /// <summary>
        /// Java.Lang.Object's call that drops the managed peer of the Java object; Firebase itself
        /// is not changed by it.
        /// </summary>
        public void UnregisterFromRuntime()
        {
        }
    }
}
