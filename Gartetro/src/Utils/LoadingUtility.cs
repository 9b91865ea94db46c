/*
 * Picks one entry at random from the localized loading-message list, with each index from 0 to
 * count minus one possible, and returns null when the list is empty.
 */
using System.Linq;
using Gartetro.Resources;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class LoadingUtility
    {
        public static string GetLoadingMessage()
        {
            var rand = new System.Random();
            var messages = LocaleUtility.GetListValue(AppResources.LOADING_MESSAGES);
            if (messages.Any())
            {
                var randomIndex = rand.Next(0, messages.Count());
                return messages.ElementAt(randomIndex);
            }

            return null;
        }
    }
}
