// Stand-in for android.widget's layouts and TextView: the native views the renderers and toasts
// build. They only hold their children and properties; nothing is drawn.
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        /// <summary>
        /// The colour starts as black in this stub, while on Android a TextView's default text
        /// colour comes from the theme.
        /// </summary>
        public Color TextColor { get; private set; } = Color.Black;

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
