using System;

using Com.Google.Android.Exoplayer2;

namespace lorveRix.Droid.Common
{
    /// <summary>
    /// Listens to an ExoPlayer and raises its state changes as a .NET event.
    /// </summary>
    public class PlayerEventListener : Java.Lang.Object, IPlayerEventListener
    {
        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;

        public void OnPlayerStateChanged(bool playWhenReady, int playbackState)
        {
            PlayerStateChanged?.Invoke(this, new PlayerStateChangedEventArgs(playWhenReady, playbackState));
        }
    }
}
