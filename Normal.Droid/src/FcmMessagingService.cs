/*
 * Registers an Android service for Firebase messaging events; all of its handling is inherited
 * from BaseFcmMessagingService.
 */
using Android.App;
using Gartetro.Droid;

namespace Normal.Droid
{
	[Service]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class FcmMessagingService : BaseFcmMessagingService
	{
	}
}
