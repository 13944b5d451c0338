using Android.Content.Res;
using Android.Views;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.UI;
using lorveRix.Core.ViewModels;
using lorveRix.Droid;
using lorveRix.Droid.Common;
using lorveRix.Droid.Views;
using MvvmCross.DroidX.RecyclerView;
using Stubs.Android;
using Stubs.Portal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The Android head through its own start (MainApplication, Setup, App, AppStart) on the phone stand-in, against the portal stand-in.
    /// </summary>
    public class HeadTests : IDisposable
    {
        private readonly PortalServer _portal = PortalServer.Start();

        public void Dispose() => _portal.Stop();

        private static void Until(Func<bool> condition)
        {
            for (var deadline = DateTime.Now.AddSeconds(30); !condition(); Thread.Sleep(50))
            {
                if (DateTime.Now > deadline) throw new TimeoutException();
            }
        }

        private static T WaitFor<T>(Func<T> probe) where T : class
        {
            T found = null;
            Until(() => (found = probe()) != null);
            return found;
        }

        [Fact]
        public void CourseView_PlaysStreamedAndDownloadedLessons_AndSizesThePlayerOnRotation()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "lorveRix-head-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", dataDir);
            Phone.Launch(typeof(MainApplication).Assembly);
            var login = WaitFor(() => Phone.Presenter.Top is LoginViewModel l && l.IsConnected ? l : null);
            login.Username = "student10";
            login.Password = "Student10";
            login.LoginCommand.Execute();
            WaitFor(() => Phone.Presenter.Top as WelcomeViewModel).SkipCommand.Execute();
            var home = WaitFor(() => Phone.Presenter.Top is HomeViewModel h && h.Courses?.Count > 0 ? h : null);
            home.OpenCourseCommand.Execute(home.Courses.First(c => c.Id == 4));

            var view = WaitFor(() => Phone.Presenter.ViewOf(Phone.Presenter.Top) as CourseView);
            var list = view.FindViewById<MvxRecyclerView>(Resource.Id.listLessons);
            Until(() => list.ChildCount == 2);
            var lessons = view.ViewModel.Lessons;
            lessons[1].DownloadCommand.Execute();
            Until(() => lessons[1].IsDownloaded);

            var playerView = view.FindViewById<PlayerView>(Resource.Id.playerView);
            var player = playerView.Player;
            var spinner = view.FindViewById<View>(Resource.Id.pbPlayerLoading);
            var seen = new List<string>();
            var probe = new PlayerEventListener();
            probe.PlayerStateChanged += (s, e) => { lock (seen) seen.Add(e.PlaybackState + ":" + spinner.Visibility); };
            player.AddListener(probe);

            // Streamed: the lesson's URL; the spinner shows while buffering and hides once ready.
            list.GetChildAt(0).PerformClick();
            Until(() => player.PlaybackState == Player.StateReady);
            Assert.Equal(lessons[0].Url, player.MediaUri.ToString());
            Assert.True(player.LoadedBytes > 0);
            lock (seen) Assert.Equal(new[] { Player.StateBuffering + ":Visible", Player.StateReady + ":Gone" }, seen);

            // Downloaded: the local file.
            list.GetChildAt(1).PerformClick();
            Until(() => player.PlaybackState == Player.StateReady && player.MediaUri.ToString() != lessons[0].Url);
            Assert.Equal(Path.Combine(dataDir, "2/lessons/402.mp4"), player.MediaUri.ToString());
            Assert.Equal(new FileInfo(player.MediaUri.Path).Length, player.LoadedBytes);

            var appBar = view.FindViewById<View>(Resource.Id.appBarLayout);
            Phone.Rotate(Orientation.Landscape);
            Assert.Equal((1920, 1080, ViewStates.Gone, WindowManagerFlags.Fullscreen),
                (playerView.LayoutParameters.Width, playerView.LayoutParameters.Height, appBar.Visibility, view.Window.Attributes.Flags));
            Phone.Rotate(Orientation.Portrait);
            Assert.Equal((1080, 607, ViewStates.Visible, (WindowManagerFlags)0),
                (playerView.LayoutParameters.Width, playerView.LayoutParameters.Height, appBar.Visibility, view.Window.Attributes.Flags));

            Phone.Back();
            Assert.IsType<HomeViewModel>(Phone.Presenter.Top);
            Assert.Equal(Player.StateIdle, player.PlaybackState);
        }
    }
}
