// Stand-in for android.content.Intent: an action, data and extras handed between the app and the
// device. The host resolves the ones the app starts (Android.Host.Phone.StartActivity).
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// ClipData is not copied here, whereas Android's copy constructor carries it over.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Package = other.Package;
            Component = other.Component;
            Flags = other.Flags;
            Categories.AddRange(other.Categories);
            if (other._extras != null)
                _extras = new Bundle(other._extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Type { get; private set; }

        public string Package { get; private set; }

        public ComponentName Component { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public List<string> Categories { get; } = new List<string>();

        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        private Bundle EnsureExtras() => _extras ?? (_extras = new Bundle());

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Setting data leaves any type in place here, and SetType leaves the data. On Android,
        /// setData clears the type and setType clears the data.
        /// </summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// A category added twice appears twice in this list, whereas Android keeps categories as a
        /// set.
        /// </summary>
        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            EnsureExtras().PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object[] value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            EnsureExtras().PutAll(extras);
            return this;
        }

        public long GetLongExtra(string name, long defaultValue) => _extras?.Get(name) is long value ? value : defaultValue;

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            // The title extra is put even when the title is null, so HasExtra(ExtraTitle) is true.
            // Android puts the title only when it is not null.
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString()
        {
            return $"Intent {{ act={Action}{(Data != null ? " dat=" + Data : "")}{(Type != null ? " typ=" + Type : "")}{(Package != null ? " pkg=" + Package : "")}{(Flags != 0 ? " flg=" + Flags : "")} }}";
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000
    }
}

namespace Android.Content
{
    public partial class Intent : Android.OS.IParcelable
    {

        /// <summary>Several results (such as picked files), or null.</summary>
        public ClipData ClipData { get; set; }

        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;

        /// <summary>Resolves to the activity that would handle it, or null (PackageManager.ResolveActivity).</summary>
        public ComponentName ResolveActivity(PM.PackageManager pm) => pm.ResolveActivity(this, 0)?.ActivityInfo.ComponentName;
    }
}
