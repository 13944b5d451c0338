// Stands in for Com.Google.Android.Exoplayer2.UI: the player's view.
using Android.Widget;

namespace Com.Google.Android.Exoplayer2.UI
{
    /// <summary>Shows a player's video.</summary>
    public class PlayerView : FrameLayout
    {
        public SimpleExoPlayer Player { get; set; }

        public int ResizeMode { get; set; }
    }

    /// <summary>Keeps a video's aspect ratio.</summary>
    public class AspectRatioFrameLayout : FrameLayout
    {
        public const int ResizeModeFixedWidth = 1;
    }
}
