/*
 * Defines event data with a writable navigation-allowed flag, and a view model that copies the
 * status bar colors from the current main page.
 */
using System;
using Xamarin.Forms;

namespace GarbeVia
{
    public class NavigationCheckingEventArgs : EventArgs
    {
        public bool NavigationAllowed { get; set; }
    }
}

namespace Gartetro
{
    public class LoadPageViewModel : BaseViewModel
    {
        public LoadPageViewModel()
        {
            // The cast throws InvalidCastException if the main page is not a WebPage when this
            // view model is constructed.
            WebPage page = (WebPage)GartetroApplication.Current.MainPage;

            LoadingColor = page.CurrentStatusbarText;
            BackgroundColor = page.CurrentStatusbarBackground;
        }

        /// <summary>
        /// Get-only, so both colors are fixed at construction and never follow later changes on the
        /// page.
        /// </summary>
        public Color LoadingColor { get; }
        public Color BackgroundColor { get; }
    }
}
