// Stand-in for android.view.Window and WindowManager.LayoutParams: an activity's window, its
// flags, status bar colour and decor view. Every change the app makes is reported (area "window"
// and "statusbar") and readable by the host (Phone.CurrentActivity.Window).
using Android.Graphics;
using Android.Host;

namespace Android.Views
{
    public partial class Window : Java.Lang.Object
    {
        private readonly WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams();
        private WindowManagerFlags _appliedFlags;

        internal Window(Android.Content.Context context)
        {
            Context = context;
            DecorView = new Android.Widget.FrameLayout(context) { OwnerWindow = this };
        }

        public Android.Content.Context Context { get; }

        /// <summary>The top view of the window: the content and the system bars' flags.</summary>
        public View DecorView { get; }

        /// <summary>The window's live attributes; changes take effect when they are set back.</summary>
        public WindowManagerLayoutParams Attributes
        {
            get => _attributes;
            set
            {
                if (value != _attributes)
                    _attributes.Flags = value.Flags;
                Apply();
            }
        }

        public Color StatusBarColor { get; private set; } = Color.Black;

        public void AddFlags(WindowManagerFlags flags)
        {
            _attributes.Flags |= flags;
            Apply();
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            _attributes.Flags &= ~flags;
            Apply();
        }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
            Phone.Report("statusbar", $"color {color}");
        }

        /// <summary>True while the status bar shows dark icons (the LightStatusBar flag).</summary>
        public bool LightStatusBar => DecorView.SystemUiVisibility.HasFlag(SystemUiFlags.LightStatusBar);

        /// <summary>True while the status bar is hidden by the Fullscreen window flag.</summary>
        public bool StatusBarHidden => _appliedFlags.HasFlag(WindowManagerFlags.Fullscreen);

        private void Apply()
        {
            var old = _appliedFlags;
            _appliedFlags = _attributes.Flags;
            var added = _appliedFlags & ~old;
            var cleared = old & ~_appliedFlags;
            if (added != 0)
                Phone.Report("window", $"flags added {added}");
            if (cleared != 0)
                Phone.Report("window", $"flags cleared {cleared}");
            if ((added | cleared).HasFlag(WindowManagerFlags.Fullscreen))
                Phone.Report("statusbar", StatusBarHidden ? "hidden" : "shown");
        }

        internal void OnSystemUiVisibilityChanged(SystemUiFlags old, SystemUiFlags now)
        {
            if (old.HasFlag(SystemUiFlags.LightStatusBar) != now.HasFlag(SystemUiFlags.LightStatusBar))
                Phone.Report("statusbar", now.HasFlag(SystemUiFlags.LightStatusBar) ? "light (dark icons)" : "dark (light icons)");
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }
}
