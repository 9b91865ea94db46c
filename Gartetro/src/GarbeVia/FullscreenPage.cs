/*
 * Shows a supplied view as a page and allows every screen orientation while it is visible, then
 * sets the allowed orientation to Undefined when it leaves.
 */
using Gartetro;
using Gartetro.Models.Enums;
using Xamarin.Forms;

namespace GarbeVia
{
    public class FullscreenPage : ContentPage
    {
        public FullscreenPage(View content)
        {
            Content = content;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            GartetroApplication.Current.ApplicationEvents.ChangeAllowedScreenOrientation(AppScreenOrientation.All);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Called after the base handler, mirroring OnAppearing, so the orientation setting is
            // reset each time the page disappears.
            GartetroApplication.Current.ApplicationEvents.ChangeAllowedScreenOrientation(AppScreenOrientation.Undefined);
        }
    }
}
