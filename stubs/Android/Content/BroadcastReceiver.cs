// Stand-in for android.content.BroadcastReceiver and IntentFilter: a receiver registered for
// actions; Android.Host.Phone delivers matching broadcasts to it on the main thread.
using System.Collections.Generic;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public List<string> Actions { get; } = new List<string>();

        public void AddAction(string action) => Actions.Add(action);

        public bool HasAction(string action) => Actions.Contains(action);
    }

    /// <summary>[BroadcastReceiver]: declares a receiver in the manifest.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : System.Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}
