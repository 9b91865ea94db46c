/*
 * Formats DateTimeOffset values as fixed-culture timestamp text and reads the current Unix time in
 * milliseconds; ToUnifiedString only forwards to ToUnifiedStringPrivate, which does the
 * formatting.
 */
using System;
using System.Globalization;

namespace Gartetro.Core.Extensions {
    public static class DateExtensions {
        private static readonly CultureInfo _culture = new CultureInfo("en-US");
        /// <summary>
        /// Format gives e.g. 2020-03-05T14:07:09+01:00, using the offset's own time and en-US
        /// digits.
        /// </summary>
        public static string ToUnifiedString(this DateTimeOffset dateTimeOffset) {
            return ToUnifiedStringPrivate(dateTimeOffset);
        }

        public static string ToUnifiedStringPrivate(this DateTimeOffset dateTimeOffset) {
            try {
                // The colons are escaped so they stay literal instead of becoming the culture's
                // time separator.
                return dateTimeOffset.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz", _culture);
            }
            catch (Exception) {
                // On any formatting failure this returns the current UTC time, not the given
                // value.
                return DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz", _culture);
            }
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetCurrentMilli() {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
