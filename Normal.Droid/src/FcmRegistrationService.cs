using Android.App;
using Gartetro.Droid;

namespace Normal.Droid
{
	/// <summary>
	/// Listens for the Firebase instance ID event of older Firebase versions; Firebase now hands new
	/// tokens to FcmMessagingService, which shares this registration logic through its base class.
	/// </summary>
	[Service]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class FcmRegistrationService : BaseFcmRegistrationService
	{
	}
}
