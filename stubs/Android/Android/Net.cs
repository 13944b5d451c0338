// Stands in for Android.Net: Uri.
namespace Android.Net
{
    /// <summary>A media address: "http(s)://...", "file://..." or a plain file path (no scheme).</summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>The part before ':' when it comes before any '/', else null.</summary>
        public string Scheme
        {
            get
            {
                var colon = _text.IndexOf(':');
                return colon > 0 && _text.IndexOf('/') is var slash && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
            }
        }

        public string Path => Scheme == null ? _text : new System.Uri(_text).LocalPath;

        public override string ToString() => _text;
    }
}
