using System;
using Android.Util;

namespace Gartetro.Droid.Utils.Extensions
{
    public static class LogExtensions
    {
        /// <summary>
        /// Logs the exception, with its stack trace, as an error under the tag.
        /// </summary>
        public static void Error(this string tag, Exception exception)
        {
            Log.Error(tag, exception.ToString());
        }
    }
}
