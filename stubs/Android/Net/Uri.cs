// Stand-in for android.net.Uri: an immutable URI reference, parsed from its text. As on Android the
// class is abstract and Parse/FromFile give instances of private subclasses.
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        private readonly string _text;

        protected Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => uriString == null ? null : new StringUri(uriString);

        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);

        private System.Uri Parsed => System.Uri.TryCreate(_text, System.UriKind.Absolute, out var uri) ? uri : null;

        public string Scheme => Parsed?.Scheme ?? (_text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null);

        public string Host => Parsed?.Host;

        public string Path => Parsed?.AbsolutePath;

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();

        private sealed class StringUri : Uri
        {
            public StringUri(string text) : base(text)
            {
            }
        }
    }
}
