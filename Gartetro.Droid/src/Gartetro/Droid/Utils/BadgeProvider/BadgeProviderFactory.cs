using Android.Content;

namespace Gartetro.Droid.Utils.BadgeProvider
{
    /// <summary>
    /// Gives the badge provider for the device's launcher: the one that sends the launcher badge
    /// broadcast.
    /// </summary>
    public class BadgeProviderFactory
    {
        private readonly Context _context;

        public BadgeProviderFactory(Context context)
        {
            _context = context;
        }

        public DefaultBadgeProvider GetBadgeProvider()
        {
            return new DefaultBadgeProvider(_context);
        }
    }
}
