// Stand-in for java.util.Date, java.util.Locale and java.text.SimpleDateFormat: dates formatted
// with a Java pattern, and the device's language (Android.Host.Phone.SetLocale).
using System;
using System.Globalization;
using System.Text;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; }

        internal DateTime ToLocalDateTime() => DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
    }

    /// <summary>java.util.Locale: a language and country, such as da_DK.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country = "")
        {
            // A null language or country becomes an empty string here, whereas Java's Locale
            // constructor throws NullPointerException.
            Language = language?.ToLowerInvariant() ?? "";
            Country = country?.ToUpperInvariant() ?? "";
        }

        /// <summary>The device's language; the host sets it (Phone.SetLocale).</summary>
        public static Locale Default { get; internal set; } = new Locale("en", "US");

        public string Language { get; }

        public string Country { get; }

        /// <summary>The BCP 47 tag, such as "da-DK".</summary>
        public string ToLanguageTag() => Country.Length > 0 ? $"{Language}-{Country}" : Language;

        public override string ToString() => Country.Length > 0 ? $"{Language}_{Country}" : Language;
    }
}

namespace Java.Text
{
    /// <summary>java.text.SimpleDateFormat for the pattern letters y M d H h m s S a E and quoted text.</summary>
    public class SimpleDateFormat : Java.Lang.Object
    {
        private readonly string _pattern;

        public SimpleDateFormat(string pattern)
        {
            _pattern = pattern;
        }

        public string Format(Java.Util.Date date)
        {
            var time = date.ToLocalDateTime();
            var result = new StringBuilder();
            int i = 0;
            while (i < _pattern.Length)
            {
                char c = _pattern[i];
                if (c == '\'')
                {
                    // A doubled quote inside quoted text ends one quoted run and starts another,
                    // so 'o''clock' gives oclock here, whereas Java gives o'clock; an unclosed
                    // quote runs to the end here instead of being refused as Java refuses it.
                    int end = _pattern.IndexOf('\'', i + 1);
                    if (end < 0)
                        end = _pattern.Length;
                    result.Append(end == i + 1 ? "'" : _pattern.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                if (!char.IsLetter(c))
                {
                    result.Append(c);
                    i++;
                    continue;
                }
                int count = 1;
                while (i + count < _pattern.Length && _pattern[i + count] == c)
                    count++;
                result.Append(Field(c, count, time));
                i += count;
            }
            return result.ToString();
        }

        private static string Field(char letter, int count, DateTime time)
        {
            var invariant = CultureInfo.InvariantCulture;
            switch (letter)
            {
                case 'y': return count == 2 ? (time.Year % 100).ToString("00") : time.Year.ToString(new string('0', count));
                // Month and weekday names are always the invariant English ones here, whereas
                // Java's SimpleDateFormat uses the default locale's names.
                case 'M': return count >= 4 ? time.ToString("MMMM", invariant) : count == 3 ? time.ToString("MMM", invariant) : time.Month.ToString(new string('0', count));
                case 'd': return time.Day.ToString(new string('0', count));
                case 'H': return time.Hour.ToString(new string('0', count));
                case 'h': return ((time.Hour + 11) % 12 + 1).ToString(new string('0', count));
                case 'm': return time.Minute.ToString(new string('0', count));
                case 's': return time.Second.ToString(new string('0', count));
                case 'S': return time.Millisecond.ToString(new string('0', count));
                case 'a': return time.Hour < 12 ? "AM" : "PM";
                case 'E': return count >= 4 ? time.ToString("dddd", invariant) : time.ToString("ddd", invariant);
                default: throw new Java.Lang.IllegalArgumentException($"Illegal pattern character '{letter}'");
            }
        }
    }
}
