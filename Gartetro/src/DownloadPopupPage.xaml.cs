/*
 * Shows a popup that describes a downloadable file (its name, formatted size and an icon chosen
 * from its content type) with a button that starts the download by raising OnOpenFile. Displayed
 * state lives in bindable properties, and the page's methods write to them. SetFileInfo fills in
 * the file fields, and StartDownload switches the page into its loading state. Both methods queue
 * their property writes on the main thread, so callers on any thread see them applied later. A
 * button click runs StartDownload on a thread-pool thread, which then notifies subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartetro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadPopupPage : PopupPage
    {
        #region Bindable properties

        /// <summary>
        /// Defaults to false, so the file fields count as absent until SetFileInfo's queued update
        /// sets this to true.
        /// </summary>
        public static readonly BindableProperty HasFileInfoProperty = BindableProperty.Create(propertyName: nameof(HasFileInfo),
                                                                               returnType: typeof(bool),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: false,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        /// <summary>
        /// Only StartDownload sets this to true, and nothing in this class sets it back to false.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(propertyName: nameof(IsLoading),
                                                                               returnType: typeof(bool),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: false,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        /// <summary>
        /// Defaults to null and is written only by StartDownload, which sets it to the localized
        /// loading text.
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(propertyName: nameof(ButtonText),
                                                                               returnType: typeof(string),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: null,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(propertyName: nameof(FileName),
                                                                               returnType: typeof(string),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: null,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        /// <summary>
        /// Holds text that has already been formatted, not a byte count; SetFileInfo fills it from
        /// Utils.FileUtility.BytesToString.
        /// </summary>
        public static readonly BindableProperty FileSizeProperty = BindableProperty.Create(propertyName: nameof(FileSize),
                                                                               returnType: typeof(string),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: null,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: nameof(TextColor),
                                                                               returnType: typeof(Color),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: Color.Black,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        public static readonly BindableProperty PopupBackgroundColorProperty = BindableProperty.Create(propertyName: nameof(PopupBackgroundColor),
                                                                               returnType: typeof(Color),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: Color.White,
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        public static readonly BindableProperty FileIconProperty = BindableProperty.Create(propertyName: nameof(FileIcon),
                                                                               returnType: typeof(string),
                                                                               declaringType: typeof(DownloadPopupPage),
                                                                               defaultValue: "resource://Gartetro.Resources.file-alt-light.svg?assembly=Gartetro",
                                                                               propertyChanging: null,
                                                                               propertyChanged: null);

        /// <summary>
        /// The value is a map from the SVG placeholder "currentColor" to a CSS-style rgb() string,
        /// not a Color.
        /// </summary>
        public static readonly BindableProperty FileIconColorProperty = BindableProperty.Create(propertyName: nameof(FileIconColor),
                                                                       returnType: typeof(Dictionary<string, string>),
                                                                       declaringType: typeof(DownloadPopupPage),
                                                                       defaultValue: new Dictionary<string, string> { { "currentColor", "rgb(66,133,244)" } },
                                                                       propertyChanging: null,
                                                                       propertyChanged: null);

        #endregion

        #region Properties

        public bool HasFileInfo
        {
            get { return (bool)GetValue(HasFileInfoProperty); }
            set { SetValue(HasFileInfoProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public string FileSize
        {
            get { return (string)GetValue(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color PopupBackgroundColor
        {
            get { return (Color)GetValue(PopupBackgroundColorProperty); }
            set { SetValue(PopupBackgroundColorProperty, value); }
        }

        public string FileIcon
        {
            get { return (string)GetValue(FileIconProperty); }
            set { SetValue(FileIconProperty, value); }
        }

        /// <summary>
        /// This property can only be set, because the stored value is a dictionary and cannot be
        /// read back as a Color. Setting Color.White, for example, stores { "currentColor":
        /// "rgb(255,255,255)" }.
        /// </summary>
        public Color FileIconColor
        {
            set
            {
                var colorsRGB = GetRGBColors(value);
                // The three channel strings from GetRGBColors are joined in R, G, B order into the
                // rgb(r,g,b) form that the default value also uses.
                string color = "rgb(" + colorsRGB[0] + "," + colorsRGB[1] + "," + colorsRGB[2] + ")";

                var dictionary = new Dictionary<string, string>
                {
                    { "currentColor", color }
                };

                // A new dictionary is stored on each set, so the bindable property sees a changed
                // reference.
                SetValue(FileIconColorProperty, dictionary);
            }
        }

        #endregion

        /// <summary>
        /// The event is raised by StartDownload on whatever thread called it, which after a button
        /// click is a thread-pool thread.
        /// </summary>
        public event EventHandler OnOpenFile;

        /// <summary>
        /// Both flags are set explicitly after InitializeComponent, so the page starts with no file
        /// info and is not loading.
        /// </summary>
        public DownloadPopupPage()
        {
            InitializeComponent();
            IsLoading = false;
            HasFileInfo = false;
        }

        /// <summary>
        /// The chained this() runs InitializeComponent first, so SetFileInfo only queues its update
        /// after the page's components exist.
        /// </summary>
        public DownloadPopupPage(string fileName, string contentType, long length) : this()
        {
            SetFileInfo(fileName, contentType, length);
        }

        /// <summary>
        /// The four assignments are posted to the main thread together, so HasFileInfo turns true
        /// in the same step that fills the name, size and icon. The values are not yet set when
        /// this method returns.
        /// </summary>
        public void SetFileInfo(string fileName, string contentType, long length)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FileName = fileName;
                // The length is passed through as a raw byte count, and the helper turns it into
                // display text.
                FileSize = Utils.FileUtility.BytesToString(length);
                FileIcon = GetContentTypeIcon(contentType);
                HasFileInfo = true;
            });
        }

        /// <summary>
        /// The UI switch to loading is only queued, while the event fires at once on the current
        /// thread. Handlers can therefore run before IsLoading and ButtonText have changed.
        /// </summary>
        public void StartDownload()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = true;
                ButtonText = Gartetro.Resources.AppResources.FILES_DOWNLOAD_BUTTON_LOADING;
            });
            OnOpenFile?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The work moves off the UI thread with Task.Run, so OnOpenFile handlers do not run on the
        /// main thread.
        /// </summary>
        public async void OnOpenFileButtonClick(object sender, EventArgs args)
        {
            await Task.Run(() => StartDownload());
        }

        /// <summary>
        /// Color channels are doubles from 0 to 1, scaled to 0–255 and truncated toward zero. For
        /// example, 0.5 × 255 = 127.5 becomes "127", and 1.0 becomes "255".
        /// </summary>
        private string[] GetRGBColors(Color color)
        {
            var rgbValues = new List<int>();
            rgbValues.Add((int)(color.R * 255));
            rgbValues.Add((int)(color.G * 255));
            rgbValues.Add((int)(color.B * 255));

            return rgbValues.Select(x => x.ToString()).ToArray();
        }

        /// <summary>
        /// The content type is matched by prefix, and the first rule that matches wins. A null,
        /// empty or whitespace type, or one that matches no rule, falls through to the generic
        /// "file-alt-light" icon.
        /// </summary>
        private string GetContentTypeIcon(string contentType)
        {
            if (!string.IsNullOrWhiteSpace(contentType))
            {
                // Lower-casing makes the match case-insensitive: "IMAGE/PNG" becomes "image/png"
                // and then hits the image rule.
                contentType = contentType.ToLower();

                if (contentType.StartsWith("image/"))
                    return GetIconResourcePath("file-image-light");

                if (contentType.StartsWith("video/"))
                    return GetIconResourcePath("file-video-light");

                // This is a prefix test, so a type with parameters such as "application/pdf;
                // charset=binary" still maps to the PDF icon.
                if(contentType.StartsWith("application/pdf"))
                    return GetIconResourcePath("file-pdf-light");

                if (contentType.StartsWith("audio/"))
                    return GetIconResourcePath("file-audio-light");

                //EXCEL
                if (StartsWith(contentType, new[] { "application/vnd.ms-excel", "application/msexcel", "application/x-ms", "application/x-excel", "application/xls", "application/x-xls", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" }))
                    return GetIconResourcePath("file-archive-light");

                //COMPACT
                if (StartsWith(contentType, new[] { "application/zip", "application/x-rar", "application/x-zip", "multipart/x-zip" }))
                    return GetIconResourcePath("file-archive-light");
            }

            return GetIconResourcePath("file-alt-light");
        }

        /// <summary>
        /// Returns true as soon as any option is a prefix of source, and false for an empty options
        /// array. Only non-null, lower-cased input reaches it.
        /// </summary>
        private bool StartsWith(string source, string[] options)
        {
            for (int i = 0; i < options.Length; i++)
            {
                if (source.StartsWith(options[i]))
                    return true;
            }
            
            return false;
        }

        private string GetIconResourcePath(string iconName)
        {
            return $"resource://Gartetro.Resources.Icons.{iconName}.svg?assembly=Gartetro";
        }
    }
}
