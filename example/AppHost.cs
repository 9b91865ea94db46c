/*
 * Simulates the app's surroundings. Start serves a web folder locally, hands the server's address
 * to the device, and installs and launches the app; Stop tears both down. Handle splits one input
 * line into a command and an argument. Names containing an underscore go to the page bridge, and
 * the rest map to device actions or to clicks on Forms pages, which OnMain runs on the main
 * looper. Folder finds repository paths by walking up to the solution file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Result = Android.App.Result;
using Android.Content;
using Android.Host;
using Newtonsoft.Json;
using Plugin.Settings;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Example
{
    /// <summary>
    /// Plays Android and the web page for the app: installs and launches it as Android does, and
    /// turns one line of input into one host event. The device reports what the app does through
    /// Phone.Output; Handle returns what a bridge call answered to the page.
    /// </summary>
    public static class AppHost
    {
        /// <summary>
        /// Null until Start runs, which is why Stop uses ?. on it.
        /// </summary>
        public static LocalServer Server { get; private set; }

        /// <summary>A folder of the repository, found from where the program runs.</summary>
        public static string Folder(params string[] parts)
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Gartetro.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(new[] { dir }.Concat(parts).ToArray());
        }

        /// <summary>Starts the local server on the folder, installs the app and launches it.</summary>
        public static void Start(string wwwFolder, string link = null)
        {
            // The server starts first so its address can reach the device before the app is
            // installed and launched. The settings file is placed in the device's data directory
            // before Launch, so the app's settings reads and writes go there from the start.
            Server = LocalServer.Start(wwwFolder);
            Phone.ExampleHostsServer = Server.Address;
            Phone.Install(Folder("Normal.Droid"), typeof(Normal.Droid.MainActivity).Assembly);
            CrossSettings.FilePath = Path.Combine(Phone.DataDirectory, "settings.json");
            Phone.Launch(link);
        }

        public static void Stop()
        {
            Phone.Destroy();
            Server?.Stop();
        }

        /// <summary>
        /// One host event: a NativeBridge call by its exported name with its argument
        /// (area_method arg), or one of the commands below. Returns the bridge call's answer.
        /// </summary>
        public static string Handle(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? null : line.Substring(space + 1).Trim();
            var words = arg?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            // This check runs before the switch: any underscore makes the line a bridge call, so
            // command names use hyphens instead.
            if (command.Contains('_'))
                return Phone.CallBridge(command, arg);
            switch (command)
            {
                case "": break;
                case "back": Phone.Back(); break;
                case "rotate": Phone.Rotate(); break;
                case "pause": Phone.Pause(); break;
                case "resume": Phone.Resume(); break;
                case "restart": Phone.Restart(arg); break;
                case "link": Phone.OpenLink(arg); break;
                case "navigate": Phone.TapLink(arg); break;
                case "redirect": Phone.TapLink(arg, false); break;
                // Clicks the button whose text is exactly "try to reload". If no such button
                // exists, FindButton gives null and the click throws.
                case "reload": OnMain(() => FindButton(Application.Current.MainPage, "try to reload").SendClicked()); break;
                case "ssl": Phone.SslError(arg); break;
                case "push":
                    // The argument is a JSON object. An optional "notification" object supplies
                    // the title and body, and every other value becomes an invariant-culture
                    // string. For example, {"id":5,"notification":{"title":"Hi"}} sends data
                    // id="5", title "Hi" and body null.
                    var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(arg);
                    var notification = data.TryGetValue("notification", out var n) ? ((Newtonsoft.Json.Linq.JObject)n).ToObject<Dictionary<string, string>>() : null;
                    data.Remove("notification");
                    Phone.DeliverPushMessage(data.ToDictionary(x => x.Key, x => Convert.ToString(x.Value, System.Globalization.CultureInfo.InvariantCulture)), notification?.GetValueOrDefault("title"), notification?.GetValueOrDefault("body"));
                    break;
                case "token": Phone.RefreshPushToken(); break;
                case "tap": Phone.TapNotification(arg == null ? (int?)null : int.Parse(arg)); break;
                case "grant": Phone.AnswerPermissions(true); break;
                case "deny": Phone.AnswerPermissions(false); break;
                case "dialog": Phone.AnswerDialog(arg); break;
                // This case is tested before the general result case; both need at least one word,
                // or words[0] throws.
                case "result" when words[0] == "photo": Phone.TakePhoto(); break;
                case "result":
                    Intent result = null;
                    if (words.Length == 2)
                        result = new Intent().SetData(Android.Net.Uri.Parse(words[1]));
                    else if (words.Length > 2)
                    {
                        result = new Intent { ClipData = new ClipData("files", null, new ClipData.Item(Android.Net.Uri.Parse(words[1]))) };
                        foreach (var uri in words.Skip(2))
                            result.ClipData.AddItem(new ClipData.Item(Android.Net.Uri.Parse(uri)));
                    }
                    Phone.AnswerActivityResult(words[0] == "ok" ? Result.Ok : Result.Canceled, result);
                    break;
                case "fingerprint": Phone.AnswerBiometricPrompt(Enum.Parse<BiometricAnswer>(arg, true)); break;
                // Scans on the most recently opened scanner page. The format defaults to QR_CODE,
                // and its name is matched case-sensitively, unlike the case-insensitive parses
                // elsewhere.
                case "scan": OnMain(() => ZXingScannerPage.OpenPages.Last().Scan(words[0], words.Length > 1 ? Enum.Parse<ZXing.BarcodeFormat>(words[1]) : ZXing.BarcodeFormat.QR_CODE)); break;
                case "scan-cancel": OnMain(() => ((IMenuItemController)((NavigationPage)ZXingScannerPage.OpenPages.Last().Parent).ToolbarItems[0]).Activate()); break;
                case "share": Phone.AnswerFacebookShare(Enum.Parse<FacebookShareAnswer>(arg, true)); break;
                case "gps": Phone.SetGps(arg == "on"); break;
                case "download": Phone.RequestDownload(words[0], null, words.Length > 1 ? words[1] : null, 0); break;
                case "choose": Phone.ChooseFile(words[0].Split(','), words.Contains("multiple"), words.Contains("capture")); break;
                case "geolocation": Phone.RequestGeolocation(arg); break;
                case "fullscreen": Phone.EnterVideoFullscreen(); break;
                case "exit-fullscreen": Phone.ExitVideoFullscreen(); break;
                case "popup": ShowPopup(words[0], words[1], long.Parse(words[2])); break;
                // On the newest DownloadPopupPage in the modal stack, clicks the button labelled
                // with that page's ButtonText.
                case "popup-open": OnMain(() => { var popup = Application.Current.MainPage.Navigation.ModalStack.OfType<Gartetro.DownloadPopupPage>().Last(); FindButton(popup, popup.ButtonText).SendClicked(); }); break;
                case "sdk": Phone.SetSdk(int.Parse(arg)); break;
                case "language": Phone.SetLocale(arg); break;
                // The condition is never met, so this runs for the whole limit given.
                case "wait": Phone.RunUntil(() => false, int.Parse(arg)); break;
                default: throw new ArgumentException($"unknown command '{command}'");
            }
            // Only bridge calls return an answer; every other command gives null.
            return null;
        }

        private static void OnMain(Action work)
        {
            // Forms pages are touched on the main looper. RunUntilIdle is called so the device
            // gets to run the posted work before Handle goes on.
            Android.OS.Looper.MainLooper.Post(work);
            Phone.RunUntilIdle();
        }

        private static Button FindButton(Element element, string text)
        {
            if (element is Button button && button.Text == text)
                return button;
            // Searches depth-first through the logical children and returns the first match in
            // child order, or null when nothing matches.
            return ((IElementController)element).LogicalChildren.Select(child => FindButton(child, text)).FirstOrDefault(found => found != null);
        }

        private static void ShowPopup(string fileName, string contentType, long length)
        {
            var popup = new Gartetro.DownloadPopupPage(fileName, contentType, length);
            // Subscribed before the page is shown, so a click on open file is reported.
            popup.OnOpenFile += (s, e) => Phone.Report("popup", "open file " + popup.FileName);
            OnMain(() => Application.Current.MainPage.Navigation.PushModalAsync(popup));
            Phone.Report("popup", $"{popup.FileName}, {popup.FileSize}, {popup.FileIcon}");
        }
    }
}
