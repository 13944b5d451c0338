// Stands in for Com.Google.Android.Exoplayer2 (ExoPlayer): the player, its factory, states and listener.
using Android.Content;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;
using Com.Google.Android.Exoplayer2.Upstream;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Com.Google.Android.Exoplayer2
{
    /// <summary>Hears the player's state changes.</summary>
    public interface IPlayerEventListener
    {
        void OnPlayerStateChanged(bool playWhenReady, int playbackState);
    }

    /// <summary>The player's states.</summary>
    public static class Player
    {
        public const int StateIdle = 1;
        public const int StateBuffering = 2;
        public const int StateReady = 3;
    }

    /// <summary>Creates players.</summary>
    public static class ExoPlayerFactory
    {
        public static SimpleExoPlayer NewSimpleInstance(Context context, DefaultTrackSelector trackSelector) => new SimpleExoPlayer();
    }

    /// <summary>
    /// Plays a media source: Prepare reports buffering, opens the source's data (http, a file or bytes) and reads it all
    /// in the background, then reports ready (or idle with PlaybackError when it fails).
    /// </summary>
    public class SimpleExoPlayer : Java.Lang.Object
    {
        private readonly List<IPlayerEventListener> _listeners = new List<IPlayerEventListener>();
        private CancellationTokenSource _loading = new CancellationTokenSource();
        private bool _playWhenReady;

        public int PlaybackState { get; private set; } = Player.StateIdle;

        public Exception PlaybackError { get; private set; }

        /// <summary>The address of the media prepared last (what the device shows).</summary>
        public global::Android.Net.Uri MediaUri { get; private set; }

        /// <summary>How many bytes of it were read.</summary>
        public long LoadedBytes { get; private set; }

        public bool PlayWhenReady
        {
            get => _playWhenReady;
            set
            {
                if (_playWhenReady != value)
                {
                    _playWhenReady = value;
                    Notify();
                }
            }
        }

        public void AddListener(IPlayerEventListener listener)
        {
            lock (_listeners) _listeners.Add(listener);
        }

        public void RemoveListener(IPlayerEventListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        public void Prepare(IMediaSource mediaSource)
        {
            var source = (ExtractorMediaSource)mediaSource;
            var loading = Restart();
            MediaUri = source.Uri;
            LoadedBytes = 0;
            PlaybackError = null;
            SetState(Player.StateBuffering);
            Task.Run(() =>
            {
                try
                {
                    var dataSource = source.DataSourceFactory.CreateDataSource();
                    dataSource.Open(new DataSpec(source.Uri));
                    var buffer = new byte[81920];
                    for (int read; !loading.IsCancellationRequested && (read = dataSource.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        LoadedBytes += read;
                    }
                    dataSource.Close();
                    if (!loading.IsCancellationRequested)
                    {
                        SetState(Player.StateReady);
                    }
                }
                catch (Exception e)
                {
                    PlaybackError = e;
                    SetState(Player.StateIdle);
                }
            });
        }

        public void Stop()
        {
            Restart();
            SetState(Player.StateIdle);
        }

        /// <summary>Frees the player: no more loading, and nothing more is reported to anyone. Disposing only lets go of the handle.</summary>
        public void Release()
        {
            Restart();
            lock (_listeners) _listeners.Clear();
        }

        private CancellationToken Restart()
        {
            _loading.Cancel();
            _loading = new CancellationTokenSource();
            return _loading.Token;
        }

        private void SetState(int state)
        {
            PlaybackState = state;
            Notify();
        }

        private void Notify()
        {
            List<IPlayerEventListener> listeners;
            lock (_listeners) listeners = _listeners.ToList();
            listeners.ForEach(l => l.OnPlayerStateChanged(_playWhenReady, PlaybackState));
        }
    }
}
