/*
 * Handles download-completion broadcasts by looking up the finished download's local path through
 * DownloadManager. It acts only when the download id matches the one saved under "downloadId" in
 * SecureStorage. An existing APK is handed to Install, which launches the package installer, and
 * any other file is opened with a view intent through a FileProvider content URI. Afterwards the
 * saved "downloadId" and "fileName" entries are removed when both are present.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Webkit;
using AndroidX.Core.Content;
using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using Xamarin.Essentials;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace Gartetro.Droid.Utils.Broadcast
{
    public class DownloadBroadReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Built once from the package name; GetUriForFile needs it to match the authority of a
        /// FileProvider declared by the app.
        /// </summary>
        protected static readonly string FILEPROVIDER_AUTHORITY = $"{Application.Context.PackageName}.fileprovider";

        public override async void OnReceive(Context context, Intent intent)
        {
            long id = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            string downloadLocalUri = "";
            DownloadManager.Query downloadQuery = new DownloadManager.Query();

            downloadQuery.SetFilterById(id);

            ICursor c = ((DownloadManager)context.GetSystemService(Context.DownloadService)).InvokeQuery(downloadQuery);
            // With no matching row, or no local file (a failed download), the path stays empty,
            // File.Exists is false, and nothing is opened.
            if (c.MoveToFirst())
            {
                downloadLocalUri = c.GetString(c.GetColumnIndex(DownloadManager.ColumnLocalUri))?.Replace("file://", "") ?? "";
            }
            c.Close();

            var downloadId = await SecureStorage.GetAsync("downloadId");
            var fileName = await SecureStorage.GetAsync("fileName");

            // A missing stored id is null and never equals the numeric text, so downloads that
            // were not recorded in SecureStorage are ignored.
            if (id.ToString() == downloadId)
            {
                try
                {
                    Java.IO.File file = new Java.IO.File(downloadLocalUri);
                    Uri uri = Uri.Parse(downloadLocalUri);


                    if (File.Exists(downloadLocalUri))
                    {
                        Android.Widget.Toast.MakeText(context, "Download Completed", Android.Widget.ToastLength.Short).Show();

                        // The MIME type comes only from the file extension; an unknown extension
                        // gives a null type, which skips the APK branch and is passed to the view
                        // intent as it is.
                        string extension = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
                        string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                        Intent promptInstall = null;

                        Uri newUri = FileProvider.GetUriForFile(context, FILEPROVIDER_AUTHORITY, file);

                        if (mimeType == "application/vnd.android.package-archive")
                        {
                            Install(downloadLocalUri, context);
                        }
                        else
                        {
                            promptInstall = new Intent(Intent.ActionView);
                            promptInstall.AddFlags(ActivityFlags.GrantWriteUriPermission);
                            promptInstall.AddFlags(ActivityFlags.GrantReadUriPermission);
                            promptInstall.SetDataAndType(newUri, mimeType);
                        }

                        // A failure to start the viewer is only written to the console. Install's
                        // StartActivity runs outside this try, so an ActivityNotFoundException
                        // from it reaches the outer catch and is reported to App Center.
                        try
                        {
                            if (promptInstall != null)
                            {
                                context.StartActivity(promptInstall);
                            }
                        }

                        catch (Exception e)
                        {
                            System.Console.WriteLine(e.Message);
                        }
                    }
                }
                catch (ActivityNotFoundException ex)
                {
                    Crashes.TrackError(ex);
                }
            }

            // The entries are cleared whenever both values are non-blank, whether or not this
            // broadcast matched; nameof yields the same key strings that were read above.
            if (!string.IsNullOrWhiteSpace(downloadId) && !string.IsNullOrWhiteSpace(fileName))
            {
                SecureStorage.Remove(nameof(downloadId));
                SecureStorage.Remove(nameof(fileName));
            }
        }

        private void Install(string fileName, Context context)
        {
            Java.IO.File file = new Java.IO.File(fileName);
            if (file.Exists())
            {
                Intent promptInstall = new Intent(Intent.ActionView);

                string mimeType = "application/vnd.android.package-archive";
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    Android.Net.Uri uriFile = FileProvider.GetUriForFile(context, FILEPROVIDER_AUTHORITY, file);
                    promptInstall.SetDataAndType(uriFile, mimeType);
                    promptInstall.AddFlags(ActivityFlags.GrantReadUriPermission);
                }
                else
                {
                    promptInstall.SetDataAndType(Android.Net.Uri.FromFile(file), mimeType);
                    promptInstall.SetFlags(ActivityFlags.NewTask);
                }

                context.StartActivity(promptInstall);
            }
            else
            {
                Android.Widget.Toast.MakeText(context, "ّFile not found!", Android.Widget.ToastLength.Short).Show();
            }
        }
    }
}
