// Stand-in for Plugin.CurrentActivity: the activity the app is showing, as given to Init.
using Android.App;
using Android.Host;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }

            public Application AppContext { get; private set; }

            public void Init(Application application)
            {
                // Only stores the application, whereas the plugin also registers lifecycle
                // callbacks that keep Activity current.
                AppContext = application;
            }

            public void Init(Activity activity, Bundle bundle)
            {
                Activity = activity;
                AppContext = Phone.Application ?? AppContext;
                Phone.Report("current activity", activity.GetType().Name);
            }
        }
    }
}
