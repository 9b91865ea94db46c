/*
 * Wraps AsyncQueryHandler around the given content resolver, adding nothing else.
 */
using Android.Content;

namespace Gartetro.Droid.Utils.BadgeProvider
{
    public class MyHandler : AsyncQueryHandler
    {
        public MyHandler(ContentResolver cr) : base(cr)
        {

        }
    }
}
