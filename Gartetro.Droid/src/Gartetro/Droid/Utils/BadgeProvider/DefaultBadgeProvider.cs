using Android.Content;

namespace Gartetro.Droid.Utils.BadgeProvider
{
    /// <summary>
    /// Sets the app icon's badge through the launcher's BADGE_COUNT_UPDATE broadcast, naming the
    /// app's package and its launcher activity; a count of 0 removes the badge.
    /// </summary>
    public class DefaultBadgeProvider
    {
        private const string IntentAction = "android.intent.action.BADGE_COUNT_UPDATE";
        private const string IntentExtraBadgeCount = "badge_count";
        private const string IntentExtraPackageName = "badge_count_package_name";
        private const string IntentExtraActivityName = "badge_count_class_name";

        private readonly Context _context;

        public DefaultBadgeProvider(Context context)
        {
            _context = context;
        }

        public void SetBadge(int count)
        {
            var intent = new Intent(IntentAction);
            intent.PutExtra(IntentExtraBadgeCount, count);
            intent.PutExtra(IntentExtraPackageName, _context.PackageName);
            intent.PutExtra(IntentExtraActivityName, GetMainActivityClassName());
            _context.SendBroadcast(intent);
        }

        private string GetMainActivityClassName()
        {
            var launchIntent = _context.PackageManager.GetLaunchIntentForPackage(_context.PackageName);
            return launchIntent?.Component?.ClassName;
        }
    }
}
