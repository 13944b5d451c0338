// Stands in for the phone: its display, showing the screen on top as text.
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.UI;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using Stubs.Android;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Input;

namespace Stubs.Device
{
    /// <summary>
    /// Prints the screen on top once per burst of changes: the head's view tree where it has a view, else the view model's
    /// properties; then its lists (items indexed) and what can be run.
    /// </summary>
    public static class Screen
    {
        private static readonly List<Action> _unwatch = new List<Action>();
        /// <summary>
        /// Unlike a phone display, which redraws every frame, the screen prints once, 300 ms after
        /// the last Schedule, because each Change pushes the single timer's due time back.
        /// </summary>
        private static readonly Timer _timer = new Timer(_ => Print());
        private static readonly NotifyCollectionChangedEventHandler _collectionChanged = (s, e) => Schedule();
        private static readonly PropertyChangedEventHandler _propertyChanged = (s, e) =>
        {
            var type = s.GetType().GetProperty(e.PropertyName ?? "")?.PropertyType;
            if (type == null || Simple(type) || ItemType(type) != null)
            {
                Schedule();
            }
        };

        /// <summary>Prints the screen a moment after the last change.</summary>
        public static void Schedule() => _timer.Change(300, Timeout.Infinite);

        /// <summary>The view models the user acts on: the top one, then a fragment's host.</summary>
        public static List<IMvxViewModel> Models()
        {
            var top = Phone.Presenter.Top;
            var host = top == null ? null : ((Phone.Presenter.ViewOf(top) as MvxFragment)?.Activity as MvxActivity)?.ViewModel;
            return new[] { top, host }.Where(m => m != null).ToList();
        }

        /// <summary>The list property of a view model type whose items are of the type given.</summary>
        public static PropertyInfo ListOf(Type owner, Type item) => owner.GetProperties().FirstOrDefault(p => ItemType(p.PropertyType) == item);

        public static void Print()
        {
            lock (_unwatch)
            {
                try
                {
                    var models = Models();
                    Watch(models);
                    if (models.Count == 0)
                    {
                        return;
                    }
                    var view = Phone.Presenter.ViewOf(models[0]);
                    var activity = view as Activity ?? (view as MvxFragment)?.Activity;
                    var flags = activity?.Window.Attributes.Flags > 0 ? ", " + activity.Window.Attributes.Flags : "";
                    var text = new StringBuilder($"=== {models[0].GetType().Name}{(view == null ? "" : " : " + view.GetType().Name)} ({Resources.System.Configuration.Orientation}{flags}) ===\n");
                    Tree(text, activity?.Window.DecorView, "", "");
                    foreach (var model in models)
                    {
                        foreach (var p in model.GetType().GetProperties().Where(p => activity == null && Simple(p.PropertyType) || ItemType(p.PropertyType) != null))
                        {
                            var value = p.GetValue(model);
                            var items = ItemType(p.PropertyType) == null ? null : ((IEnumerable)value)?.Cast<object>().Select((item, i) => $"\n  [{i}] {Describe(item)}");
                            text.AppendLine($"{p.Name}: {(items == null ? value : string.Concat(items))}");
                        }
                    }
                    Console.Write(text.AppendLine("run: " + string.Join(", ", models.SelectMany(m => Runnables(m.GetType())))));
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException, as from a list changing while it is
                    // enumerated, is not shown; another print is scheduled instead.
                    Schedule();
                }
            }
        }

        /// <summary>Commands (with the list whose item they take), items' commands and public parameterless methods.</summary>
        private static IEnumerable<string> Runnables(Type type)
        {
            foreach (var p in type.GetProperties())
            {
                if (typeof(ICommand).IsAssignableFrom(p.PropertyType))
                {
                    var list = p.PropertyType.IsGenericType ? ListOf(type, p.PropertyType.GetGenericArguments()[0]) : null;
                    yield return p.Name + (list == null ? "" : $" <{list.Name} index>");
                }
                foreach (var c in ItemType(p.PropertyType)?.GetProperties().Where(c => typeof(ICommand).IsAssignableFrom(c.PropertyType)) ?? new PropertyInfo[0])
                {
                    yield return $"{p.Name}[i].{c.Name}";
                }
            }
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName && m.GetParameters().Length == 0 && m.GetBaseDefinition() == m))
            {
                yield return m.Name;
            }
        }

        private static Type ItemType(Type list) => list == typeof(string) ? null
            : list.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];

        private static bool Simple(Type type) => type.IsValueType || type == typeof(string);

        private static string Describe(object item) =>
            string.Join(", ", item.GetType().GetProperties().Where(p => Simple(p.PropertyType)).Select(p => $"{p.Name}={p.GetValue(item)}"));

        /// <summary>Follows the changes of the view models on screen, of their lists and of the lists' items.</summary>
        private static void Watch(List<IMvxViewModel> models)
        {
            _unwatch.ForEach(undo => undo());
            _unwatch.Clear();
            foreach (var model in models)
            {
                var lists = model.GetType().GetProperties().Where(p => ItemType(p.PropertyType) != null).Select(p => p.GetValue(model)).OfType<INotifyCollectionChanged>().ToList();
                foreach (var list in lists)
                {
                    list.CollectionChanged += _collectionChanged;
                    _unwatch.Add(() => list.CollectionChanged -= _collectionChanged);
                }
                foreach (var item in lists.Cast<IEnumerable>().SelectMany(l => l.Cast<object>()).Concat(new[] { model }).OfType<INotifyPropertyChanged>().ToList())
                {
                    item.PropertyChanged += _propertyChanged;
                    _unwatch.Add(() => item.PropertyChanged -= _propertyChanged);
                }
            }
        }

        /// <summary>A view and its children: type, id, size, visibility, text or title, and the player's state (printed again while it buffers).</summary>
        private static void Tree(StringBuilder text, View view, string indent, string prefix)
        {
            if (view == null)
            {
                return;
            }
            var label = (view as TextView)?.Text ?? (view as Toolbar)?.Title;
            text.Append($"{indent}{prefix}{view.GetType().Name}{(view.Id == 0 ? "" : " #" + Resources.System.GetResourceEntryName(view.Id))}");
            // Sizes are the requested layout parameters, not measured pixels: MatchParent and
            // WrapContent print as match and wrap, and any other value prints as its number.
            text.Append($" {Size(view.LayoutParameters.Width)} x {Size(view.LayoutParameters.Height)}{(view.Visibility == ViewStates.Visible ? "" : " " + view.Visibility)}{(label == null ? "" : $" \"{label}\"")}");
            if ((view as PlayerView)?.Player is SimpleExoPlayer player)
            {
                if (player.PlaybackState == Player.StateBuffering)
                {
                    Schedule();
                }
                // Any playback state other than ready or buffering prints as idle, including
                // ExoPlayer's separate ended state.
                var state = player.PlaybackState == Player.StateReady ? "ready" : player.PlaybackState == Player.StateBuffering ? "buffering" : "idle";
                text.Append($" player={state} uri={player.MediaUri} bytes={player.LoadedBytes} {player.PlaybackError?.Message}");
            }
            text.AppendLine();
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                Tree(text, group.GetChildAt(i), indent + "  ", view is MvxRecyclerView ? $"[{i}] " : "");
            }
        }

        private static string Size(int size) => size == ViewGroup.LayoutParams.MatchParent ? "match" : size == ViewGroup.LayoutParams.WrapContent ? "wrap" : size.ToString();
    }
}
