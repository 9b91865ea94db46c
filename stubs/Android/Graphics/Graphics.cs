// Stand-in for android.graphics: colour filters, Paint, Bitmap and Drawable, as far as the app
// hands them around (a toast's styling, a layer type, a page's favicon).
namespace Android.Graphics
{
    public class ColorFilter : Java.Lang.Object
    {
    }

    /// <summary>A 4x5 colour matrix applied to each pixel's R, G, B, A.</summary>
    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(float[] array)
        {
            if (array.Length < 20)
                throw new System.IndexOutOfRangeException("array must hold 20 values");
        }
    }

    public class Paint : Java.Lang.Object
    {
    }

    public class Bitmap : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter)
        {
            ColorFilter = colorFilter;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
