/*
 * Copies the values the web page screen binds to from the app configuration once, at construction,
 * so later configuration changes are not seen. GetParentDomain derives the parent host from the
 * configured Uri.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Gartetro
{
    public class WebViewModel : BaseViewModel
    {
        public WebViewModel()
        {
            var configuration = GartetroApplication.Current.ConfigurationInfo;

            Uri = configuration.Uri;
            ParentDomain = GetParentDomain(configuration.Uri);
            // Light gives white and every other style gives black; the error text uses the same
            // color.
            LoadingIndicatorColor = configuration.LaunchIndicatorStyle == LaunchIndicatorStyle.Light ? Color.White : Color.Black;
            ErrorTextColor = LoadingIndicatorColor;
            StatusBarAreaColor = configuration.StatusBarBackgroundColor;
        }

        public Uri Uri { get; }
        public string ParentDomain { get; }
        public Color LoadingIndicatorColor { get; }
        public Color ErrorTextColor { get; }
        public Color StatusBarAreaColor { get; }

        /// <summary>
        /// The host without its first label, e.g. "normal.gartetroapp.example" gives
        /// "gartetroapp.example"; a host of two labels or fewer is its own parent.
        /// </summary>
        public static string GetParentDomain(Uri uri)
        {
            var labels = uri?.Host.Split('.');
            if (labels == null)
                return null;
            // Only the first label is dropped: "a.b.shop.example" gives "b.shop.example", while
            // "shop.example" is kept whole.
            return labels.Length > 2 ? string.Join(".", labels.Skip(1)) : uri.Host;
        }
    }
}
