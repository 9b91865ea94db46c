/*
 * Registers three value converters under string keys in the running application's resource
 * dictionary, creating the dictionary first when it is null, so markup can fetch them by key.
 * Application.Current must already be set, and Init should run only once, because adding a key
 * that is already present throws.
 */
using Xamarin.Forms;

namespace Gartetro.Converters
{
    /// <summary>
    /// Converters initializer.
    /// </summary>
    public static class ConvertersInitializer
    {
        #region Public methods

        /// <summary>
        /// Init all defined converters.
        /// </summary>
        public static void Init()
        {
            // Without this step the Add calls below would fail on a null dictionary.
            if (Application.Current.Resources == null)
            {
                Application.Current.Resources = new ResourceDictionary();
            }

            var resources = Application.Current.Resources;

            RegisterConvertersWithResourceDictionary(ref resources);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Registers the converters with resource dictionary.
        /// </summary>
        /// <param name="resources">Resources.</param>
        private static void RegisterConvertersWithResourceDictionary(ref ResourceDictionary resources)
        {
            resources.Add("InvertBool", new InvertBool());
            resources.Add("PointerToBool", new PointerToBool());
            resources.Add("InvertPointerToBool", new InvertPointerToBool());
        }

        #endregion
    }
}
