// What shows over the app: dialogs (answered by the host as the person would) and toasts; and the
// downloads the DownloadManager made.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Widget;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>Dialogs showing now, the top one last.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>Toasts shown, oldest first.</summary>
        public static List<Toast> Toasts { get; } = new List<Toast>();

        /// <summary>Downloads enqueued, oldest first.</summary>
        public static List<DownloadManager.Download> Downloads { get; } = new List<DownloadManager.Download>();

        /// <summary>The person taps a button of the top dialog, by its text or "positive"/"negative"/"neutral".</summary>
        public static void AnswerDialog(string button)
        {
            RunOnMain(() =>
            {
                AlertDialog dialog;
                lock (Dialogs)
                {
                    dialog = Dialogs.OfType<AlertDialog>().LastOrDefault() ?? throw new InvalidOperationException("No dialog is showing");
                }
                if (!dialog.Click(button))
                    throw new InvalidOperationException($"The dialog has no button \"{button}\" (it has: {string.Join(", ", dialog.ButtonTexts)})");
            });
        }

        private static void ResetShown()
        {
            lock (Dialogs)
            {
                Dialogs.Clear();
            }
            lock (Toasts)
            {
                Toasts.Clear();
            }
            lock (Downloads)
            {
                Downloads.Clear();
            }
            lock (StartedIntents)
            {
                StartedIntents.Clear();
            }
            foreach (var shown in new[] { JavaScript, OpenedInBrowser, OpenedByLauncher })
            {
                lock (shown)
                {
                    shown.Clear();
                }
            }
        }
    }
}
