namespace Gartetro.Utils
{
    public static class FontAwesomeIcon
    {
        public static string FontFamilySolid => "FontAwesomeSolid";
        /// <summary>
        /// This is XML character-reference form, which only XAML markup turns into the glyph.
        /// </summary>
        public static string Times => "&#xf00d;";
    }
}
