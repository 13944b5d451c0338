// Stands in for Android.App: the Application and Activity classes, their attributes and lifecycle.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Reflection;

namespace Android.App
{
    /// <summary>Declares an activity: its title, theme, whether it starts the app, and the changes it handles itself.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>Declares the app's Application class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    /// <summary>The running app; created first when the app starts.</summary>
    public class Application : Context
    {
        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>A screen: its window with the content view tree, and its lifecycle.</summary>
    public class Activity : Context
    {
        public Activity()
        {
            Title = Resources.Resolve(GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
        }

        public Window Window { get; } = new Window();

        public IWindowManager WindowManager { get; } = new Display();

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public void SetContentView(View view)
        {
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            decor.AddView(view);
        }

        /// <summary>The toolbar serves as the app bar: it shows the activity's title unless it has one.</summary>
        public void SetActionBar(Toolbar toolbar) => toolbar.Title = toolbar.Title ?? Title;

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        /// <summary>After OnCreate has run: the view exists.</summary>
        internal virtual void OnCreated()
        {
        }

        internal void Create()
        {
            OnCreate(null);
            OnCreated();
            Resume();
        }

        internal void Resume() => OnResume();

        internal void Destroy()
        {
            IsFinishing = true;
            OnDestroy();
        }
    }
}
