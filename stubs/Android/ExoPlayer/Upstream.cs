// Stands in for Com.Google.Android.Exoplayer2.Upstream: data sources (http, file, bytes) and their factories.
using Android.Content;
using System.IO;
using System.Net;

namespace Com.Google.Android.Exoplayer2.Upstream
{
    /// <summary>What to open.</summary>
    public class DataSpec : Java.Lang.Object
    {
        public DataSpec(global::Android.Net.Uri uri)
        {
            Uri = uri;
        }

        public global::Android.Net.Uri Uri { get; }
    }

    /// <summary>Reads media data: Open gives the length (-1 unknown), Read gives -1 at the end.</summary>
    public interface IDataSource
    {
        long Open(DataSpec dataSpec);

        int Read(byte[] buffer, int offset, int readLength);

        void Close();
    }

    /// <summary>Creates data sources.</summary>
    public interface IDataSourceFactory
    {
        IDataSource CreateDataSource();
    }

    /// <summary>Measures bandwidth.</summary>
    public class DefaultBandwidthMeter : Java.Lang.Object
    {
    }

    /// <summary>Reads bytes held in memory.</summary>
    public class ByteArrayDataSource : Java.Lang.Object, IDataSource
    {
        private readonly byte[] _data;
        private int _position;

        public ByteArrayDataSource(byte[] data)
        {
            _data = data;
        }

        public global::Android.Net.Uri Uri { get; private set; }

        public long Open(DataSpec dataSpec)
        {
            Uri = dataSpec.Uri;
            _position = 0;
            return _data.Length;
        }

        public int Read(byte[] buffer, int offset, int readLength)
        {
            var count = System.Math.Min(readLength, _data.Length - _position);
            System.Array.Copy(_data, _position, buffer, offset, count);
            _position += count;
            // A zero readLength also gives -1 in this stub, whereas ExoPlayer returns 0 for it and
            // keeps -1 for the end of the data.
            return count == 0 ? -1 : count;
        }

        public void Close()
        {
        }
    }

    /// <summary>Creates data sources that read http(s) addresses or files.</summary>
    public class DefaultDataSourceFactory : Java.Lang.Object, IDataSourceFactory
    {
        private readonly string _userAgent;

        public DefaultDataSourceFactory(Context context, string userAgent)
        {
            _userAgent = userAgent;
        }

        public IDataSource CreateDataSource() => new DefaultDataSource(_userAgent);
    }

    /// <summary>Reads an http(s) address (with the user agent) or a file (file:// or a plain path).</summary>
    public class DefaultDataSource : Java.Lang.Object, IDataSource
    {
        private readonly string _userAgent;
        private Stream _stream;

        public DefaultDataSource(string userAgent)
        {
            _userAgent = userAgent;
        }

        public global::Android.Net.Uri Uri { get; private set; }

        public long Open(DataSpec dataSpec)
        {
            Uri = dataSpec.Uri;
            // Only http and https go to the network in this stub, and every other scheme is opened
            // as a file path, whereas ExoPlayer's DefaultDataSource also serves asset, content,
            // rtmp and data addresses.
            if (Uri.Scheme == "http" || Uri.Scheme == "https")
            {
                var request = (HttpWebRequest)WebRequest.Create(Uri.ToString());
                request.UserAgent = _userAgent;
                var response = request.GetResponse();
                _stream = response.GetResponseStream();
                return response.ContentLength;
            }
            _stream = File.OpenRead(Uri.Path);
            return _stream.Length;
        }

        public int Read(byte[] buffer, int offset, int readLength)
        {
            var read = _stream.Read(buffer, offset, readLength);
            return read == 0 ? -1 : read;
        }

        public void Close() => _stream?.Dispose();
    }
}
