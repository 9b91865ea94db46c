// Stands in for FFImageLoading.Svg.Forms' SvgCachedImage: it reads the SVG text from the embedded
// resource named by Source ("resource://Name?assembly=Asm") and applies ReplaceStringMap to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : View
    {
        /// <summary>
        /// Source is a plain string here and is read only as an embedded resource, while the
        /// library's Source is an ImageSource that may also name a file or a URL.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(SvgCachedImage), null, propertyChanged: Reload);

        public static readonly BindableProperty ReplaceStringMapProperty = BindableProperty.Create(nameof(ReplaceStringMap), typeof(Dictionary<string, string>), typeof(SvgCachedImage), null, propertyChanged: Reload);

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Dictionary<string, string> ReplaceStringMap
        {
            get { return (Dictionary<string, string>)GetValue(ReplaceStringMapProperty); }
            set { SetValue(ReplaceStringMapProperty, value); }
        }

        /// <summary>
        /// The SVG as drawn: the resource's text with the map applied, or null when it can't be read.
        /// </summary>
        public string SvgText { get; private set; }

        static void Reload(BindableObject bindable, object oldValue, object newValue)
        {
            var image = (SvgCachedImage)bindable;
            var text = Load(image.Source);
            if (text != null && image.ReplaceStringMap != null)
            {
                foreach (var pair in image.ReplaceStringMap)
                    text = text.Replace(pair.Key, pair.Value);
            }
            image.SvgText = text;
            image.OnPropertyChanged(nameof(SvgText));
        }

        static string Load(string source)
        {
            if (source == null || !source.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
                return null;
            var parts = source.Substring("resource://".Length).Split(new[] { "?assembly=" }, StringSplitOptions.None);
            var assembly = parts.Length > 1 ? Assembly.Load(new AssemblyName(Uri.UnescapeDataString(parts[1]))) : Assembly.GetEntryAssembly();
            using (var stream = assembly?.GetManifestResourceStream(parts[0]))
            {
                if (stream == null)
                    return null;
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }
}
