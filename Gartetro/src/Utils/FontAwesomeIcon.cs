namespace Gartetro.Utils
{
    public static class FontAwesomeIcon
    {
        public static string FontFamilySolid => "FontAwesomeSolid";
        /// <summary>
        /// The close glyph (U+F00D) itself, so it shows in text set from code or through x:Static.
        /// </summary>
        public static string Times => "\uf00d";
    }
}
