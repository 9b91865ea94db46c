/*
 * Holds the status bar colors: the background comes straight from the application configuration,
 * and the text color is derived from the configured status bar content style.
 */
using Gartetro.Models;
using Gartetro.Utils;
using Xamarin.Forms;

namespace Gartetro.Core
{
    public class ApplicationColors
    {
        public Color StatusBarBackgroundColor { get; set; }
        public Color StatusBarTextColor { get; set; }
        public ApplicationColors(ApplicationConfiguration config)
        {
            StatusBarBackgroundColor = config.StatusBarBackgroundColor;
            StatusBarTextColor = ColorUtility.GetColorFromStatusBarContentStyle(config.StatusBarContentStyle);
        }
    }

}
