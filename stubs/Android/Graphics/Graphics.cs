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
            Matrix = (float[])array.Clone();
        }

        public float[] Matrix { get; }

        /// <summary>The colour that results from filtering the given one.</summary>
        public Color Apply(Color color)
        {
            float[] input = { color.R, color.G, color.B, color.A };
            var output = new byte[4];
            for (int row = 0; row < 4; row++)
            {
                float value = Matrix[row * 5 + 4];
                for (int column = 0; column < 4; column++)
                    value += Matrix[row * 5 + column] * input[column];
                output[row] = (byte)System.Math.Clamp(System.Math.Round(value), 0, 255);
            }
            return new Color(output[0], output[1], output[2], output[3]);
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
