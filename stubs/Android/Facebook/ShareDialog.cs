// Stand-in for the Facebook SDK's link sharing (Xamarin.Facebook.Share: Sharer, Model.ShareContent,
// Model.ShareLinkContent and its Builder, Widget.ShareDialog). The dialog is the Facebook app: Show
// starts it for a result with the share request code (the device reports it); what the person does
// there comes back from the host (Android.Host.Phone.AnswerFacebookShare) as an activity result,
// which the activity hands to its callback manager, and that one to the registered callback.
using Android.App;
using Android.Content;

namespace Xamarin.Facebook.Share
{
    public class Sharer : Java.Lang.Object
    {
        /// <summary>What a successful share hands to IFacebookCallback.OnSuccess.</summary>
        public class Result : Java.Lang.Object
        {
            internal Result(string postId)
            {
                PostId = postId;
            }

            public string PostId { get; }
        }
    }
}

namespace Xamarin.Facebook.Share.Model
{
    public abstract class ShareContent : Java.Lang.Object
    {
        public Android.Net.Uri ContentUrl { get; internal set; }
    }

    public class ShareLinkContent : ShareContent
    {
        private ShareLinkContent()
        {
        }

        public string Quote { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly ShareLinkContent _content = new ShareLinkContent();

            public Builder SetContentUrl(Android.Net.Uri contentUrl)
            {
                _content.ContentUrl = contentUrl;
                return this;
            }

            public Builder SetQuote(string quote)
            {
                _content.Quote = quote;
                return this;
            }

            public ShareLinkContent Build() => _content;
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    public class ShareDialog : Java.Lang.Object
    {
        /// <summary>The request code of the share dialog (the SDK's offset 0xface, plus one for sharing).</summary>
        public const int ShareRequestCode = 0xface + 1;

        // The keys of the Facebook app's answer (see Android.Host.Phone.AnswerFacebookShare).
        internal const string ExtraLink = "com.facebook.platform.extra.LINK";
        internal const string ExtraQuote = "com.facebook.platform.extra.QUOTE";
        internal const string ExtraMode = "com.facebook.platform.extra.MODE";
        internal const string ResultPostId = "postId";
        internal const string ResultError = "error_message";
        internal const string PlatformAction = "com.facebook.platform.PLATFORM_ACTIVITY";

        private const int ResultOk = -1;

        private readonly Activity _activity;
        private IFacebookCallback _callback;

        public ShareDialog(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// True for link content: the Facebook app, or its web dialog when the app is missing, can
        /// share a link.
        /// </summary>
        public bool CanShow(ShareContent content) => content is ShareLinkContent;

        /// <summary>Answers of the dialog reach this callback through the callback manager.</summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            _callback = callback;
            ((CallbackManagerImpl)callbackManager).RegisterCallback(ShareRequestCode, OnActivityResult);
        }

        public void Show(ShareContent content, Mode mode)
        {
            var intent = new Intent(PlatformAction);
            intent.PutExtra(ExtraLink, content.ContentUrl?.ToString());
            if (content is ShareLinkContent link && link.Quote != null)
                intent.PutExtra(ExtraQuote, link.Quote);
            intent.PutExtra(ExtraMode, mode.ToString());
            Android.Host.Phone.ShowFacebookShare(_activity, intent, ShareRequestCode);
        }

        private bool OnActivityResult(int resultCode, Intent data)
        {
            if (_callback == null)
                return true;
            var error = data?.GetStringExtra(ResultError);
            if (resultCode != ResultOk)
                _callback.OnCancel();
            else if (error != null)
                _callback.OnError(new FacebookException(error));
            else
                _callback.OnSuccess(new Sharer.Result(data?.GetStringExtra(ResultPostId)));
            return true;
        }

        public enum Mode
        {
            Automatic,
            Native
        }
    }
}
