// Stand-in for android.content.Context and ContextWrapper: the app's handle on the device. Every
// context of the one installed app shares the device state kept by Android.Host.Phone.
using System;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";

        public virtual string PackageName => Android.Host.Phone.Manifest.Package;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>A system service by name, from the device.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) => Android.Host.Phone.GetSystemService(name);
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }
    }
}
