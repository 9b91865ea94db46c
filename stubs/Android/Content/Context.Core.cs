// Stand-in for android.content.Context's device calls: storage folders, package manager,
// resources and assets, permissions, broadcasts and starting activities. Every context of the one
// installed app shares the device state kept by Android.Host.Phone.
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string ActivityService = "activity";
        public const string KeyguardService = "keyguard";

        public virtual PackageManager PackageManager => Phone.PackageManager;

        public virtual Resources Resources => Phone.Resources;

        public virtual AssetManager Assets => Phone.Assets;

        public virtual ContentResolver ContentResolver => Phone.ContentResolver;

        /// <summary>The app's private files folder.</summary>
        public virtual Java.IO.File FilesDir => Phone.Folder(System.IO.Path.Combine(Phone.DataDirectory, "files"));

        /// <summary>The app's folder on shared storage (Android/data/&lt;package&gt;/files[/type]).</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var folder = System.IO.Path.Combine(Phone.ExternalStorageDirectory, "Android", "data", PackageName, "files");
            return Phone.Folder(type == null ? folder : System.IO.Path.Combine(folder, type));
        }

        /// <summary>Granted only when the manifest declares it and the person granted it.</summary>
        public virtual Permission CheckSelfPermission(string permission) => Phone.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Phone.RegisterReceiver(this, receiver, filter, ReceiverFlags.Exported);

        /// <summary>With an exported or not exported flag (API 33).</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => Phone.RegisterReceiver(this, receiver, filter, flags);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Phone.UnregisterReceiver(receiver);

        public virtual void SendBroadcast(Intent intent) => Phone.SendBroadcast(intent);

        public virtual void StartActivity(Intent intent) => Phone.StartActivity(this, intent, null);
    }

    [System.Flags]
    public enum ReceiverFlags
    {
        Exported = 0x2
    }

    /// <summary>Stand-in for android.content.ContentResolver: the app's access to content providers.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }
    }

    /// <summary>Stand-in for android.content.AsyncQueryHandler: runs content queries off the main thread.</summary>
    public abstract class AsyncQueryHandler : Java.Lang.Object
    {
        protected AsyncQueryHandler(ContentResolver cr)
        {
            ContentResolver = cr;
        }

        protected ContentResolver ContentResolver { get; }
    }

    /// <summary>Stand-in for android.content.ClipData: several items (such as picked files) handed back in an intent.</summary>
    public class ClipData : Java.Lang.Object
    {
        private readonly System.Collections.Generic.List<Item> _items = new System.Collections.Generic.List<Item>();

        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            _items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => _items.Count;

        public Item GetItemAt(int index) => _items[index];

        public void AddItem(Item item) => _items.Add(item);

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>Stand-in for android.content.DialogInterface: a dialog that a button click or cancel reaches.</summary>
    public interface IDialogInterface
    {
    }

    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>The button clicked (DialogButtonType as int: -1 positive, -2 negative, -3 neutral).</summary>
        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }
}
