using Gartetro.Converters;
using Gartetro.Core;
using Xamarin.Forms;

namespace Gartetro
{
    public class GartetroApplication : Application
    {
        public static new GartetroApplication Current => (GartetroApplication)Application.Current;

        public ApplicationConfiguration ConfigurationInfo { get; }
        public ApplicationEvents ApplicationEvents { get; }
        public ApplicationColors ApplicationColors { get; }

        public GartetroApplication(ApplicationConfiguration configuration)
        {
            ConfigurationInfo = configuration;
            ApplicationEvents = new ApplicationEvents();
            ApplicationColors = new ApplicationColors(configuration);

            ConvertersInitializer.Init();
            MainPage = new WebPage();
        }

        /// <summary>
        /// The activity is going away: the page is no longer ready, so push messages and tokens
        /// wait in the queue until a new page says it is.
        /// </summary>
        public void Destroy()
        {
            ApplicationEvents.AppIsNotReady();
        }
    }
}
