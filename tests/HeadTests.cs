/*
 * Runs the course screen on the Android head's CourseView: it opens course 4, waits for the
 * recycler to bind its two lessons, downloads the second and follows the player as each lesson is
 * tapped. A listener on the player records each state change together with the loading spinner's
 * visibility at that moment. Rotation then checks the player's size and the window flags, and Back
 * checks that the player is released.
 */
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
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The course screen on the Android head's CourseView, through the app's own start on the phone stand-in,
    /// against the portal stand-in.
    /// </summary>
    public class HeadTests : AppHarness
    {
        [Fact]
        public void CourseListsItsLessons_PlaysTheSelectedStreamedOrDownloaded_RotationSizesThePlayer()
        {
            OpenCourse(SignIn(), 4);
            var view = (CourseView)Phone.Presenter.ViewOf(Top);
            var list = view.FindViewById<MvxRecyclerView>(Resource.Id.listLessons);
            // Until waits for both of course 4's lessons to be bound as rows before either is
            // clicked.
            Until(() => list.ChildCount == 2);
            var lessons = view.ViewModel.Lessons;
            Assert.True(lessons.All(l => l.NotDownload));
            Download(lessons[1]);

            var playerView = view.FindViewById<PlayerView>(Resource.Id.playerView);
            var player = playerView.Player;
            var spinner = view.FindViewById<View>(Resource.Id.pbPlayerLoading);
            var seen = new List<string>();
            var probe = new PlayerEventListener();
            // Reading the spinner's visibility inside the listener captures it at the state change
            // itself, not afterwards.
            probe.PlayerStateChanged += (s, e) => { lock (seen) seen.Add(e.PlaybackState + ":" + spinner.Visibility); };
            player.AddListener(probe);

            // Streamed: the lesson's URL; the spinner shows while buffering and hides once ready.
            list.GetChildAt(0).PerformClick();
            // The streamed lesson plays from its Url and loads some bytes. It goes from buffering
            // with the spinner visible to ready with the spinner gone, its row turns SkyBlue and
            // its title becomes the selected title.
            Until(() => player.PlaybackState == Player.StateReady);
            Assert.Equal(lessons[0].Url, player.MediaUri.ToString());
            Assert.True(player.LoadedBytes > 0);
            lock (seen) Assert.Equal(new[] { Player.StateBuffering + ":Visible", Player.StateReady + ":Gone" }, seen);
            Assert.Equal((Color.SkyBlue, lessons[0].Title), (lessons[0].BackgroundColor, view.ViewModel.SelectedLessonTitle));

            // Downloaded: the local file.
            list.GetChildAt(1).PerformClick();
            // Waiting for a different URI stops the first lesson's ready state from ending the
            // wait early. The downloaded lesson plays the local file and loads exactly its length.
            Until(() => player.PlaybackState == Player.StateReady && player.MediaUri.ToString() != lessons[0].Url);
            Assert.Equal(Path.Combine(DataDir, "2/lessons/402.mp4"), player.MediaUri.ToString());
            Assert.Equal(new FileInfo(player.MediaUri.Path).Length, player.LoadedBytes);

            var appBar = view.FindViewById<View>(Resource.Id.appBarLayout);
            // Landscape fills 1920 × 1080, hides the app bar and sets full screen. Portrait gives
            // 1080 × 607, a 16:9 height (1080 × 9 / 16 = 607.5, truncated), with the bar back and
            // no window flags.
            Phone.Rotate(Orientation.Landscape);
            Assert.Equal((1920, 1080, ViewStates.Gone, WindowManagerFlags.Fullscreen),
                (playerView.LayoutParameters.Width, playerView.LayoutParameters.Height, appBar.Visibility, view.Window.Attributes.Flags));
            Phone.Rotate(Orientation.Portrait);
            Assert.Equal((1080, 607, ViewStates.Visible, (WindowManagerFlags)0),
                (playerView.LayoutParameters.Width, playerView.LayoutParameters.Height, appBar.Visibility, view.Window.Attributes.Flags));

            Phone.Back();
            Assert.IsType<HomeViewModel>(Phone.Presenter.Top);
            // Back leaves the player idle.
            Assert.Equal(Player.StateIdle, player.PlaybackState);
            // Released with its screen: it reports nothing more.
            lock (seen) seen.Clear();
            player.PlayWhenReady = !player.PlayWhenReady;
            lock (seen) Assert.Empty(seen);
        }
    }
}
