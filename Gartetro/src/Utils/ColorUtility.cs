using System.Text.RegularExpressions;
using Gartetro.Core.Interfaces;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class ColorUtility
    {
        static readonly Regex HexColor = new Regex("^#?([0-9a-fA-F]{3,4}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8})$");

        /// <summary>
        /// Light content is white, dark content is black.
        /// </summary>
        public static Color GetColorFromStatusBarContentStyle(StatusBarContentStyle style)
        {
            return style == StatusBarContentStyle.Light ? Color.White : Color.Black;
        }

        /// <summary>
        /// Reads "#rgb", "#argb", "#rrggbb" or "#aarrggbb" ('#' optional); anything else gives fallback.
        /// </summary>
        public static Color GetColorFromHex(string hex, Color fallback)
        {
            return hex != null && HexColor.IsMatch(hex.Trim()) ? Color.FromHex(hex.Trim()) : fallback;
        }

        /// <summary>
        /// The content style that a text colour asks for: light text is Light, dark text is Dark;
        /// a colour with no alpha (Transparent, Default) gives defaultStyle.
        /// </summary>
        public static StatusBarContentStyle GetStatusBarContentStyle(Color color, StatusBarContentStyle defaultStyle)
        {
            if (color.A <= 0)
                return defaultStyle;
            return color.Luminosity > 0.5 ? StatusBarContentStyle.Light : StatusBarContentStyle.Dark;
        }

        public static void SetStatusBarBackground(Color color, ApplicationConfiguration configuration)
        {
            DependencyService.Get<IAppVisuals>().SetStatusBarBackground(color, configuration);
        }

        public static void SetStatusBarText(Color color, ApplicationConfiguration configuration)
        {
            DependencyService.Get<IAppVisuals>().SetStatusBarText(color, configuration);
        }
    }
}
