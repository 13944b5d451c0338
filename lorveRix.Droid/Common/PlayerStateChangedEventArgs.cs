using System;

namespace lorveRix.Droid.Common
{
    /// <summary>
    /// The player's state after a change: whether playback is wanted, and the playback state (Player.State*).
    /// </summary>
    public class PlayerStateChangedEventArgs : EventArgs
    {
        public PlayerStateChangedEventArgs(bool playWhenReady, int playbackState)
        {
            PlayWhenReady = playWhenReady;
            PlaybackState = playbackState;
        }

        public bool PlayWhenReady { get; }

        public int PlaybackState { get; }
    }
}
