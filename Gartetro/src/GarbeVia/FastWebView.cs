/*
 * A cross-platform web view element with no web logic of its own. A platform renderer reads Uri,
 * Html and ParentDomain, writes loading and content state back through SetIsLoading,
 * SetContentAsLoaded, SetContentAsUnloaded and Error, and handles the request events to go back or
 * reload. The state that bindings read has private setters, so only these methods change it. The
 * constructor reads GartetroApplication.Current, so the application and its configuration must
 * exist before any FastWebView is created.
 */
using System;
using System.Windows.Input;
using Gartetro;
using Gartetro.Utils;
using Xamarin.Forms;

namespace GarbeVia
{
    /// <summary>
    /// The web view element: the renderer loads Uri (or Html) natively and reports loading,
    /// content and errors back through the Set methods; back and reload are asked of the renderer
    /// through events.
    /// </summary>
    public class FastWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(FastWebView), null);
        /// <summary>
        /// Html starts as an empty string, while Uri starts null.
        /// </summary>
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(FastWebView), string.Empty);
        public static readonly BindableProperty ParentDomainProperty = BindableProperty.Create(nameof(ParentDomain), typeof(string), typeof(FastWebView), null);
        public static readonly BindableProperty HasContentProperty = BindableProperty.Create(nameof(HasContent), typeof(bool), typeof(FastWebView), false);
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(FastWebView), false);
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create(nameof(Error), typeof(string), typeof(FastWebView), null);
        public static readonly BindableProperty LoadingMessageProperty = BindableProperty.Create(nameof(LoadingMessage), typeof(string), typeof(FastWebView), null);
        /// <summary>
        /// Fixed for the view's lifetime: only the constructor sets it, from the configuration.
        /// </summary>
        public static readonly BindableProperty ShowLoadingMessageProperty = BindableProperty.Create(nameof(ShowLoadingMessage), typeof(bool), typeof(FastWebView), false);

        public FastWebView()
        {
            ShowLoadingMessage = GartetroApplication.Current.ConfigurationInfo.ShowLoadingMessage;
            // The push and pop tasks are not awaited. Exit pops whatever modal page is on top of
            // the main page's navigation, whether or not it is the fullscreen page.
            EnterFullScreenCommand = new Command<View>(view => GartetroApplication.Current.MainPage.Navigation.PushModalAsync(new FullscreenPage(view)));
            ExitFullScreenCommand = new Command(() => GartetroApplication.Current.MainPage.Navigation.PopModalAsync());
        }

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public string ParentDomain
        {
            get { return (string)GetValue(ParentDomainProperty); }
            set { SetValue(ParentDomainProperty, value); }
        }

        public bool HasContent
        {
            get { return (bool)GetValue(HasContentProperty); }
            private set { SetValue(HasContentProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            private set { SetValue(IsLoadingProperty, value); }
        }

        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        public string LoadingMessage
        {
            get { return (string)GetValue(LoadingMessageProperty); }
            private set { SetValue(LoadingMessageProperty, value); }
        }

        public bool ShowLoadingMessage
        {
            get { return (bool)GetValue(ShowLoadingMessageProperty); }
            private set { SetValue(ShowLoadingMessageProperty, value); }
        }

        /// <summary>
        /// Set by the renderer: gives the native web view.
        /// </summary>
        public Func<object> GetNativeControl;

        public ICommand EnterFullScreenCommand { get; }
        public ICommand ExitFullScreenCommand { get; }

        public event EventHandler ContentIsLoaded;
        public event EventHandler ContentIsUnloaded;
        public event EventHandler ReloadRequested;
        /// <summary>
        /// All handlers write NavigationAllowed on one shared args object, so when there are
        /// several handlers the last one to run decides.
        /// </summary>
        public event EventHandler<NavigationCheckingEventArgs> BackNavigationChecking;
        public event EventHandler BackNavigationRequested;

        /// <summary>
        /// Asks the renderer whether back may walk the web history; false when no renderer answers.
        /// </summary>
        public bool CanGoBack()
        {
            var args = new NavigationCheckingEventArgs();
            BackNavigationChecking?.Invoke(this, args);
            return args.NavigationAllowed;
        }

        public void GoBack()
        {
            BackNavigationRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Reload()
        {
            ReloadRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each load that starts takes a new loading message when the configuration shows one.
        /// </summary>
        public void SetIsLoading(bool isLoading)
        {
            // A new message is taken only when the state changes from not loading to loading, so
            // repeated SetIsLoading(true) calls within one load keep the same message. For the
            // calls true, true, false, true, the utility is asked twice.
            if (isLoading && !IsLoading && ShowLoadingMessage)
                LoadingMessage = LoadingUtility.GetLoadingMessage();
            IsLoading = isLoading;
        }

        public void SetContentAsLoaded()
        {
            HasContent = true;
            // HasContent is already true when the handlers run, so they may read it.
            ContentIsLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void SetContentAsUnloaded()
        {
            // As above, handlers already see HasContent as false.
            HasContent = false;
            ContentIsUnloaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
