// The Facebook share dialog (the Facebook app, or the SDK's web dialog), which the SDK's ShareDialog
// starts for a result: the host answers what the person did there (AnswerFacebookShare), and the
// answer comes back to the activity that started it as an activity result with the share request
// code, as Android delivers it.
using Android.App;
using Android.Content;
using Xamarin.Facebook.Share.Widget;

namespace Android.Host
{
    /// <summary>What the person does in the Facebook share dialog.</summary>
    public enum FacebookShareAnswer
    {
        /// <summary>The link is posted.</summary>
        Shared,
        /// <summary>The person backs out without posting.</summary>
        Cancelled,
        /// <summary>Facebook fails to post it (an error message comes back).</summary>
        Failed
    }

    public static partial class Phone
    {
        private static readonly object _facebookLock = new object();
        private static (Activity Activity, int RequestCode, string Link)? _facebookShare;

        /// <summary>The link in the Facebook share dialog on screen, or null when none is shown.</summary>
        public static string FacebookShareLink
        {
            get
            {
                lock (_facebookLock)
                {
                    return _facebookShare?.Link;
                }
            }
        }

        /// <summary>
        /// The person's answer in the Facebook share dialog on screen: it closes, and the activity
        /// that opened it gets the result (OK with a post id, cancelled, or OK with an error).
        /// </summary>
        public static void AnswerFacebookShare(FacebookShareAnswer answer, string errorMessage = "The link could not be shared.")
        {
            (Activity Activity, int RequestCode, string Link) share;
            lock (_facebookLock)
            {
                if (_facebookShare == null)
                {
                    Report("facebook", "no share dialog is shown");
                    return;
                }
                share = _facebookShare.Value;
                _facebookShare = null;
            }

            var data = new Intent();
            var resultCode = Result.Ok;
            switch (answer)
            {
                case FacebookShareAnswer.Shared:
                    data.PutExtra(ShareDialog.ResultPostId, $"post_{System.Guid.NewGuid():N}");
                    break;
                case FacebookShareAnswer.Cancelled:
                    resultCode = Result.Canceled;
                    break;
                default:
                    data.PutExtra(ShareDialog.ResultError, errorMessage);
                    break;
            }
            Report("facebook", $"share dialog closed: {answer}{(answer == FacebookShareAnswer.Failed ? $" \"{errorMessage}\"" : "")}");
            RunOnMain(() => share.Activity.PerformActivityResult(share.RequestCode, resultCode, data));
        }

        /// <summary>A new phone: no share dialog shown.</summary>
        internal static void ResetFacebook()
        {
            lock (_facebookLock)
            {
                _facebookShare = null;
            }
        }

        /// <summary>ShareDialog.Show: the Facebook app is started for a result.</summary>
        internal static void ShowFacebookShare(Activity activity, Intent intent, int requestCode)
        {
            var link = intent.GetStringExtra(ShareDialog.ExtraLink);
            lock (_facebookLock)
            {
                _facebookShare = (activity, requestCode, link);
            }
            var quote = intent.GetStringExtra(ShareDialog.ExtraQuote);
            Report("facebook", $"share dialog started for result {requestCode}: {link}{(quote != null ? $" \"{quote}\"" : "")} ({intent.GetStringExtra(ShareDialog.ExtraMode)})");
        }
    }
}
