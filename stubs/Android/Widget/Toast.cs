// Stand-in for android.widget.Toast: a short message shown over the app. Shown toasts are kept in
// Android.Host.Phone.Toasts and reported (area "toast"). Up to API 29 a text toast has a view the
// app can style (a layout with a TextView whose id is Android.Resource.Id.Message); from API 30
// the view of a text toast is null, as on Android.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Context = context;
            Text = text;
            Duration = duration;
            if (Phone.SdkInt <= 29)
            {
                var layout = new LinearLayout(context) { Background = new ColorDrawable(new Color(0x33, 0x33, 0x33, 0xE6)) };
                layout.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = text });
                View = layout;
            }
        }

        public Context Context { get; }

        public string Text { get; }

        public ToastLength Duration { get; }

        public GravityFlags Gravity { get; private set; } = GravityFlags.Bottom | GravityFlags.CenterHorizontal;

        public int XOffset { get; private set; }

        public int YOffset { get; private set; }

        /// <summary>The toast's view; null for a text toast from API 30.</summary>
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
            Gravity = gravity;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        public void Show()
        {
            lock (Phone.Toasts)
            {
                Phone.Toasts.Add(this);
            }
            Phone.Report("toast", $"{Text} ({Duration.ToString().ToLowerInvariant()}, {Gravity})");
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
