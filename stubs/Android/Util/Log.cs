// Stand-in for android.util.Log (logcat): each line is reported under area "log" as
// "<level>/<tag>: <message>"; and for AndroidRuntimeException.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Android.Host.Phone.Report("log", $"{level}/{tag}: {msg}");
            return msg?.Length ?? 0;
        }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
