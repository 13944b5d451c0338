// Stands in for Android.Views: views and view groups, the window, the display, and layout inflation from the head's layout files.
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Android.Views
{
    /// <summary>Whether a view shows.</summary>
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    /// <summary>Window flags.</summary>
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    /// <summary>A view: its id, visibility, size and clicks.</summary>
    public class View : Java.Lang.Object
    {
        public event EventHandler Click;

        /// <summary>
        /// Views start with Id 0 in this stub, whereas Android uses NO_ID (-1) for a view with no
        /// id.
        /// </summary>
        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        /// <summary>
        /// Android leaves LayoutParameters null until they are set; this stub gives every view
        /// MatchParent by WrapContent from the start.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;
    }

    /// <summary>A view holding child views.</summary>
    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public int ChildCount
        {
            get { lock (_children) return _children.Count; }
        }

        public View GetChildAt(int index)
        {
            lock (_children) return index < _children.Count ? _children[index] : null;
        }

        /// <summary>
        /// Unlike Android, which throws when the child already has a parent, this stub adds any
        /// view, even one already in another group.
        /// </summary>
        public void AddView(View child)
        {
            lock (_children) _children.Add(child);
        }

        public void RemoveView(View view)
        {
            lock (_children) _children.Remove(view);
        }

        public void RemoveAllViews()
        {
            lock (_children) _children.Clear();
        }

        internal override View Find(int id)
        {
            lock (_children) return base.Find(id) ?? _children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        }

        /// <summary>A view's width and height in pixels, or MatchParent / WrapContent.</summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    /// <summary>An activity's window: the view tree under DecorView, and its flags (full screen).</summary>
    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new FrameLayout { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
    }

    /// <summary>A window's flags.</summary>
    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    /// <summary>Gives the display.</summary>
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The device's screen.</summary>
    public class Display : Java.Lang.Object, IWindowManager
    {
        Display IWindowManager.DefaultDisplay => this;

        public void GetRealMetrics(DisplayMetrics outMetrics)
        {
            var metrics = Resources.System.DisplayMetrics;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Density = metrics.Density;
        }
    }

    /// <summary>
    /// Builds a view tree from a layout file of the head: each tag names a view class of this stand-in or of the head;
    /// android:id, layout_width/height and other string attributes (text, title) are set; with a data context
    /// (binding inflation) local:MvxBind and local:MvxItemTemplate are applied.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context)
        {
        }

        internal object DataContext { get; set; }

        /// <summary>
        /// When root is given, Android returns the root; this stub always returns the inflated
        /// view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(XDocument.Load(Resources.System.LayoutPath(resource)).Root);
            root?.AddView(view);
            return view;
        }

        private View Create(XElement element)
        {
            var name = element.Name.LocalName.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().Concat(Resources.System.ViewAssembly.GetTypes()).First(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == Context.AndroidNamespace))
            {
                Set(view, attribute.Name.LocalName, attribute.Value);
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Create(child));
                }
            }
            var template = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "MvxItemTemplate");
            if (template != null)
            {
                ((MvxRecyclerView)view).ItemTemplateId = Resources.System.Reference(template.Value);
            }
            var bind = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "MvxBind");
            if (bind != null && DataContext != null)
            {
                MvxBinder.Apply(view, bind.Value, DataContext);
            }
            return view;
        }

        private static void Set(View view, string name, string value)
        {
            switch (name)
            {
                case "id":
                    view.Id = Resources.System.Reference(value);
                    break;
                case "layout_width":
                    view.LayoutParameters.Width = Size(value);
                    break;
                case "layout_height":
                    view.LayoutParameters.Height = Size(value);
                    break;
                default:
                    var property = view.GetType().GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1));
                    if (property?.PropertyType == typeof(string))
                    {
                        property.SetValue(view, Resources.System.Resolve(value));
                    }
                    break;
            }
        }

        /// <summary>
        /// Dimensions are truncated here, while Android rounds them: "5dp" at density 3 gives 15,
        /// but "0.5dp" fails int.Parse. Units such as sp or px also fail here, although Android
        /// accepts them.
        /// </summary>
        private static int Size(string value) =>
            value == "match_parent" ? ViewGroup.LayoutParams.MatchParent
            : value == "wrap_content" ? ViewGroup.LayoutParams.WrapContent
            : (int)(int.Parse(value.Replace("dp", "")) * Resources.System.DisplayMetrics.Density);
    }
}
