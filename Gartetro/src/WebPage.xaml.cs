/*
 * Hosts the app's web view page and keeps the status bar area, a message and loader overlay, a
 * powered-by flag and an optional version label in step with app-wide events. The constructor
 * reads the application configuration, binds the page to a WebViewModel, records default status
 * bar colors and subscribes to status bar color changes, web view toggles, and the web view's
 * content loaded and unloaded events. Colors asked for by web content are stored in
 * CurrentStatusbarBackground and CurrentStatusbarText. They are applied only while the web view is
 * visible and has content; otherwise the recorded defaults are applied. Every color change goes
 * through SetStatusBarColors, which posts its work to the main thread.
 */
using Gartetro.Core;
using Gartetro.Core.Interfaces;
using Gartetro.Models.JavascriptModels;
using Gartetro.Utils;
using GarbeVia;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartetro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public static readonly BindableProperty SafeAreaPaddingProperty = BindableProperty.Create(
          propertyName: "SafeAreaPadding",
          returnType: typeof(Thickness),
          declaringType: typeof(WebPage),
          defaultValue: default(Thickness),
          defaultBindingMode: BindingMode.OneWay
        );
        /// <summary>
        /// Written by SetStatusBarColors and read in the constructor to seed the default
        /// background, so it is the page-side copy of the status bar color.
        /// </summary>
        public static readonly BindableProperty StatusBarBackgroundProperty = BindableProperty.Create(
          propertyName: "StatusBarBackground",
          returnType: typeof(Color),
          declaringType: typeof(WebPage),
          defaultValue: default(Color),
          defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// The default here is false, but the constructor sets it to true before any event can
        /// arrive.
        /// </summary>
        public static readonly BindableProperty IsWebviewVisibleProperty = BindableProperty.Create(
          propertyName: "IsWebviewVisible",
          returnType: typeof(bool),
          declaringType: typeof(WebPage),
          defaultValue: false,
          defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty ShowPoweredByProperty = BindableProperty.Create(
          propertyName: "ShowPoweredBy",
          returnType: typeof(bool),
          declaringType: typeof(WebPage),
          defaultValue: false,
          defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty IsPageLoadingProperty = BindableProperty.Create(
          propertyName: "IsPageLoading",
          returnType: typeof(bool),
          declaringType: typeof(WebPage),
          defaultValue: false,
          defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty PageMessageProperty = BindableProperty.Create(
          propertyName: "PageMessage",
          returnType: typeof(string),
          declaringType: typeof(WebPage),
          defaultValue: null,
          defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty VersionNumberProperty = BindableProperty.Create(
          propertyName: "VersionNumber",
          returnType: typeof(string),
          declaringType: typeof(WebPage),
          defaultValue: null,
          defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// The last colors requested through OnStatusBarColorChange. They are kept even when not
        /// shown, so a later toggle or content load can reapply them.
        /// </summary>
        public Color CurrentStatusbarBackground { get; private set; }
        public Color CurrentStatusbarText { get; private set; }

        private WebViewModel viewModel;
        /// <summary>
        /// Captured once in the constructor and applied whenever content unloads or the web view is
        /// hidden.
        /// </summary>
        private Color _defaultStatusBarBackground;
        private Color _defaultStatusBarText;

        /// <summary>
        /// Time in milliseconds of the last "press back again" toast. Starting at 0 makes the gap
        /// on the first exit attempt far above 3500, so that attempt always shows the toast.
        /// </summary>
        private long lastPress = 0;

        public WebPage()
        {
            this.InitializeComponent();

            this.IsWebviewVisible = true;
            this.IsPageLoading = false;

            // The view model becomes the binding context, and its StatusBarAreaColor seeds both
            // the current and the default background below.
            this.viewModel = new WebViewModel();
            this.BindingContext = this.viewModel;

            ApplicationConfiguration appConfig = GartetroApplication.Current.ConfigurationInfo;

            this.StatusBarBackground = this.viewModel.StatusBarAreaColor;
            this.ShowPoweredBy = appConfig.ShowPoweredBy;

            this._defaultStatusBarBackground = this.StatusBarBackground;
            // The default text color is derived from the configured content style, not from a
            // color value.
            _defaultStatusBarText = ColorUtility.GetColorFromStatusBarContentStyle(appConfig.StatusBarContentStyle);

            this.CurrentStatusbarBackground = this._defaultStatusBarBackground;
            this.CurrentStatusbarText = _defaultStatusBarText;

            // With AppVersion "1.2" and AppBuild "34" the label reads "1.2 (34)"; otherwise
            // VersionNumber stays null.
            if (appConfig.ShowVersionNumber)
            {
                this.VersionNumber = $"{AppUtility.AppInfo.AppVersion} ({AppUtility.AppInfo.AppBuild})";
            }

            ApplicationEvents events = GartetroApplication.Current.ApplicationEvents;
            events.OnStatusBarColorChange += OnStatusBarColorChange;
            events.OnWebviewToggle += OnWebviewToggle;

            this.WebView.ContentIsLoaded += OnContentIsLoaded;
            this.WebView.ContentIsUnloaded += OnContentIsUnloaded;
        }

        public Thickness SafeAreaPadding
        {
            get { return (Thickness)GetValue(SafeAreaPaddingProperty); }
            set { SetValue(SafeAreaPaddingProperty, value); }
        }

        public Color StatusBarBackground
        {
            get { return (Color)GetValue(StatusBarBackgroundProperty); }
            set { SetValue(StatusBarBackgroundProperty, value); }
        }

        public bool IsWebviewVisible
        {
            get { return (bool)GetValue(IsWebviewVisibleProperty); }
            set { SetValue(IsWebviewVisibleProperty, value); }
        }

        public bool ShowPoweredBy
        {
            get { return (bool)GetValue(ShowPoweredByProperty); }
            set { SetValue(ShowPoweredByProperty, value); }
        }

        public bool IsPageLoading
        {
            get { return (bool)GetValue(IsPageLoadingProperty); }
            set { SetValue(IsPageLoadingProperty, value); }
        }

        public string PageMessage
        {
            get { return (string)GetValue(PageMessageProperty); }
            set { SetValue(PageMessageProperty, value); }
        }

        public string VersionNumber
        {
            get { return (string)GetValue(VersionNumberProperty); }
            set { SetValue(VersionNumberProperty, value); }
        }

        /// <summary>
        /// Forwards every new page size to the platform orientation service after the base layout
        /// handling.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            DependencyService.Get<IDeviceOrientationService>().ViewSizeChange(width, height);
        }

        protected override bool OnBackButtonPressed()
        {
            bool handled = false;
            // Counted from DateTime's tick origin rather than the Unix epoch, which does not
            // matter because only differences between presses are compared.
            long unixMilliseconds = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

            // Web history takes priority, so back first walks the page history before any exit
            // logic runs.
            if (this.WebView.CanGoBack())
            {
                this.WebView.GoBack();
                handled = true;
            }
            else if (unixMilliseconds - this.lastPress > 3500)
            {
                DependencyService.Get<IToastMessage>().Show("Press back again to close the app");
                this.lastPress = unixMilliseconds;
                handled = true;
            }
            else
            {
                handled = base.OnBackButtonPressed();
            }

            return handled;
        }

        /// <summary>
        /// Reloads whatever the web view currently shows.
        /// </summary>
        private void OnReload(object sender, EventArgs args)
        {
            WebView.Reload();
        }

        /// <summary>
        /// Missing or unparseable hex values fall back to Transparent, which SetStatusBarColors
        /// turns into the configured background for the page area.
        /// </summary>
        public void OnStatusBarColorChange(object sender, StatusBarColorsModel model)
        {
            Color background = ColorUtility.GetColorFromHex(model.Background, Color.Transparent);
            Color text = ColorUtility.GetColorFromHex(model.Text, Color.Transparent);

            this.CurrentStatusbarBackground = background;
            this.CurrentStatusbarText = text;

            // Without content the colors are only stored, and OnContentIsLoaded or OnWebviewToggle
            // applies them later.
            if (this.WebView != null && this.WebView.HasContent)
                this.SetStatusBarColors(background, text);
        }

        public void OnWebviewToggle(object sender, ApplicationWebviewToggle toggleEvent)
        {
            // Runs on the main thread because it changes bindable properties and status bar
            // colors.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.IsWebviewVisible = toggleEvent.Enable;
                // When the web view is hidden, the toggle's message and loader flag are shown;
                // when it is shown again, both are cleared.
                if (!this.IsWebviewVisible)
                {
                    this.PageMessage = toggleEvent.Message;
                    this.IsPageLoading = toggleEvent.ShowLoader;
                }
                else
                {
                    this.PageMessage = null;
                    this.IsPageLoading = false;
                }

                // Web-requested colors return only if the web view is visible and has content; any
                // other state uses the defaults.
                if (this.IsWebviewVisible && this.WebView?.HasContent == true)
                {
                    this.SetStatusBarColors(this.CurrentStatusbarBackground, this.CurrentStatusbarText);
                }
                else
                {
                    this.SetStatusBarColors(_defaultStatusBarBackground, _defaultStatusBarText);
                }
            });
        }

        private void OnContentIsLoaded(object sender, EventArgs args)
        {
            // Content that loads while the web view is hidden keeps the defaults until
            // OnWebviewToggle makes it visible.
            if (this.IsWebviewVisible)
            {
                this.SetStatusBarColors(this.CurrentStatusbarBackground, this.CurrentStatusbarText);
            }
        }

        private void OnContentIsUnloaded(object sender, EventArgs args)
        {
            this.SetStatusBarColors(this._defaultStatusBarBackground, this._defaultStatusBarText);
        }

        /// <summary>
        /// Posts to the main thread so callers on any thread can use it. A Transparent background
        /// maps to the configured StatusBarBackgroundColor for the page property, while the
        /// unchanged background and text go to ColorUtility together with the configuration.
        /// </summary>
        private void SetStatusBarColors(Color background, Color text)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (background == Color.Transparent)
                {
                    this.StatusBarBackground = GartetroApplication.Current.ConfigurationInfo.StatusBarBackgroundColor;
                }
                else
                {
                    this.StatusBarBackground = background;
                }
                ColorUtility.SetStatusBarBackground(background, GartetroApplication.Current.ConfigurationInfo);
                ColorUtility.SetStatusBarText(text, GartetroApplication.Current.ConfigurationInfo);
            });
        }
    }
}
