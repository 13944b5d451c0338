// Stands in for Com.Google.Android.Exoplayer2.Trackselection: track selection (the stand-in plays the one stream).
using Com.Google.Android.Exoplayer2.Upstream;

namespace Com.Google.Android.Exoplayer2.Trackselection
{
    /// <summary>Picks the tracks to play.</summary>
    public class DefaultTrackSelector : Java.Lang.Object
    {
        public DefaultTrackSelector(AdaptiveTrackSelection.Factory trackSelectionFactory)
        {
        }
    }

    /// <summary>Adapts the track to the bandwidth.</summary>
    public class AdaptiveTrackSelection : Java.Lang.Object
    {
        /// <summary>Creates adaptive selections.</summary>
        public class Factory : Java.Lang.Object
        {
            public Factory(DefaultBandwidthMeter bandwidthMeter)
            {
            }
        }
    }
}
