using Android.App;
using Gartetro.Droid;

namespace Normal.Droid
{
	/// <summary>
	/// Listens for the Firebase instance ID event so token refreshes go to the shared registration
	/// logic in the base class.
	/// </summary>
	[Service]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class FcmRegistrationService : BaseFcmRegistrationService
	{
	}
}
