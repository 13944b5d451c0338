// Stands in for Android.Widget: the widgets the head's layouts name.
using Android.Views;

namespace Android.Widget
{
    /// <summary>Shows a text.</summary>
    public class TextView : View
    {
        public string Text { get; set; }
    }

    /// <summary>A text the user clicks.</summary>
    public class Button : TextView
    {
    }

    /// <summary>A spinner.</summary>
    public class ProgressBar : View
    {
    }

    /// <summary>Stacks its children.</summary>
    public class FrameLayout : ViewGroup
    {
    }

    /// <summary>Lines up its children.</summary>
    public class LinearLayout : ViewGroup
    {
    }

    /// <summary>An app bar showing a title.</summary>
    public class Toolbar : ViewGroup
    {
        public string Title { get; set; }
    }
}
