// Stand-in for android.view.View and ViewGroup members the app uses: ids, layout parameters, layer
// type, background, focus and the system UI flags of a window's decor view.
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public partial class View
    {
        public const int NoId = -1;

        public int Id { get; set; } = NoId;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public LayerType LayerType { get; private set; }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
            LayerType = layerType;
        }

        public Drawable Background { get; set; }

        public int MinimumWidth { get; private set; }

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool SaveEnabled { get; set; } = true;

        private SystemUiFlags _systemUiVisibility;

        /// <summary>The system UI flags; on a window's decor view they are reported (status bar icons).</summary>
        public SystemUiFlags SystemUiVisibility
        {
            get => _systemUiVisibility;
            set
            {
                var old = _systemUiVisibility;
                _systemUiVisibility = value;
                if (OwnerWindow != null && old != value)
                    OwnerWindow.OnSystemUiVisibilityChanged(old, value);
            }
        }

        /// <summary>The window whose decor view this is.</summary>
        internal Window OwnerWindow { get; set; }

        /// <summary>This view or the first view below it with the id, or null.</summary>
        public T FindViewById<T>(int id) where T : View => FindView(id) as T;

        internal virtual View FindView(int id) => Id == id ? this : null;
    }

    public partial class ViewGroup
    {
        internal override View FindView(int id)
        {
            if (Id == id)
                return this;
            for (int i = 0; i < ChildCount; i++)
            {
                var found = GetChildAt(i).FindView(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public enum LayerType
    {
        None = 0,
        Hardware = 2
    }

    [System.Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 0x2000
    }

    [System.Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 0x1,
        Bottom = 0x50
    }
}
