using Xamarin.Forms;

namespace Gartetro.Core.Interfaces
{
    /// <summary>
    /// Native status bars controller interface.
    /// </summary>
    public interface IAppVisuals
    {
        /// <summary>
        /// Sets the status bar background.
        /// </summary>
        /// <param name="color">Color.</param>
        void SetStatusBarBackground(Color color, ApplicationConfiguration applicationConfiguration);

        /// <summary>
        /// Sets the status bar text.
        /// </summary>
        /// <param name="color">Color.</param>
        void SetStatusBarText(Color color, ApplicationConfiguration applicationConfiguration);
    }
}
