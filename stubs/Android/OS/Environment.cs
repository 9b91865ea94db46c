// Stand-in for android.os.Environment: the device's shared ("public") storage folders, kept under
// Android.Host.Phone.ExternalStorageDirectory.
namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Android.Host.Phone.ExternalStorageDirectory);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(Android.Host.Phone.ExternalStorageDirectory, type));
    }
}
