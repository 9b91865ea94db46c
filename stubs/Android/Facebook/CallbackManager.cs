// Stand-in for the Facebook SDK's callback plumbing (Xamarin.Facebook: ICallbackManager,
// CallbackManagerFactory, IFacebookCallback, FacebookException). A Facebook dialog started for a
// result registers its handler by request code; the activity hands its activity results to the
// manager, which passes the one for that code on to the dialog and so to the app's callback.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Xamarin.Facebook
{
    public interface ICallbackManager
    {
        /// <summary>True when the result belonged to a Facebook dialog and was handled.</summary>
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public interface IFacebookCallback
    {
        void OnSuccess(Java.Lang.Object result);

        void OnCancel();

        void OnError(FacebookException error);
    }

    /// <summary>An error reported by the Facebook SDK or the Facebook app.</summary>
    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManagerImpl();
    }

    internal sealed class CallbackManagerImpl : Java.Lang.Object, ICallbackManager
    {
        private readonly Dictionary<int, Func<int, Intent, bool>> _callbacks = new Dictionary<int, Func<int, Intent, bool>>();

        internal void RegisterCallback(int requestCode, Func<int, Intent, bool> callback)
        {
            lock (_callbacks)
            {
                _callbacks[requestCode] = callback;
            }
        }

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            Func<int, Intent, bool> callback;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(requestCode, out callback))
                    return false;
            }
            return callback(resultCode, data);
        }
    }
}
