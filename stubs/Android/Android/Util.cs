// Stands in for Android.Util: DisplayMetrics.
namespace Android.Util
{
    /// <summary>Screen size in pixels, as the display reports it for the current orientation.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }
    }
}
