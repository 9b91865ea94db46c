/*
 * Contract to read the current culture and to set the locale.
 */
using System.Globalization;

namespace Gartetro.Utils
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        
        void SetLocale(CultureInfo ci);
    }
}
