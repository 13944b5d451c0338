// Stands in for Com.Google.Android.Exoplayer2.Source: the media source the player prepares.
using Com.Google.Android.Exoplayer2.Extractor;
using Com.Google.Android.Exoplayer2.Upstream;

namespace Com.Google.Android.Exoplayer2.Source
{
    /// <summary>Media the player can prepare.</summary>
    public interface IMediaSource
    {
    }

    /// <summary>Media at an address, read through data sources of the given factory.</summary>
    public class ExtractorMediaSource : Java.Lang.Object, IMediaSource
    {
        public ExtractorMediaSource(global::Android.Net.Uri uri, IDataSourceFactory dataSourceFactory, IExtractorsFactory extractorsFactory, object eventHandler, object eventListener)
        {
            Uri = uri;
            DataSourceFactory = dataSourceFactory;
        }

        internal global::Android.Net.Uri Uri { get; }

        internal IDataSourceFactory DataSourceFactory { get; }
    }
}
