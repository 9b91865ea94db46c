// Stand-in for Mono.Android's Android.Graphics.Color: a 32-bit ARGB colour.
namespace Android.Graphics
{
    /// <summary>
    /// Holds four byte channels; the three-argument constructor gives alpha 255, an opaque colour.
    /// </summary>
    public struct Color
    {

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);

        /// <summary>As #AARRGGBB.</summary>
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}
