/*
 * Hosts a course screen with an ExoPlayer video view above a lesson list and plays whatever the
 * view model sends through two MvvmCross interactions: a lesson resource whose URL is streamed, or
 * a byte array played from memory. OnCreate binds the interaction properties, whose setters
 * subscribe the request handlers, then builds the player once and attaches a state listener that
 * shows a loading spinner while buffering. Rotation is handled in place, so OnConfigurationChanged
 * resizes the player and toggles fullscreen rather than the activity being recreated. The player
 * and its listener live in fields from OnCreate until OnDestroy releases them.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using lorveRix.Core.ViewModels;

using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Extractor;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.UI;
using Com.Google.Android.Exoplayer2.Util;

using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using lorveRix.Core.Models;
using lorveRix.Droid.Common;

namespace lorveRix.Droid.Views
{
    /// <summary>
    /// MvvmCross shows this view as its own activity when CourseViewModel is navigated to.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Theme = "@style/AppTheme")]
    public class CourseView : ToolbaredActivity<CourseViewModel>
    {
        #region Variables
        /// <summary>
        /// Screen size in pixels, normalized so _width is always the shorter side whatever the
        /// orientation was when measured.
        /// </summary>
        private int _width;
        private int _height;
        private string _userAgent;
        private PlayerView _playerView;
        private SimpleExoPlayer _player;
        private PlayerEventListener _playerEventListener;
        private View _appBar;
        private ProgressBar _loadingPB;

        private MvxRecyclerView _listLessonsRW;

        private IMvxInteraction<LessonResource> _setPlayerUrlInteraction;
        private IMvxInteraction<byte[]> _setPlayerBinaryInteraction;
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the full physical display size, system bars included, and swaps the values when
        /// needed so _width holds the short edge; a 2340x1080 landscape reading becomes _width 1080
        /// and _height 2340, which AdjustForOrientation relies on.
        /// </summary>
        void GetScreenSize()
        {
            var display = WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetRealMetrics(metrics);

            _width = metrics.WidthPixels;
            _height = metrics.HeightPixels;

            if (_width > _height)
            {
                int temp = _width;
                _width = _height;
                _height = temp;
            }
        }
        /// <summary>
        /// In landscape the player takes the whole screen with the long edge as width, and the app
        /// bar is hidden behind a fullscreen window; in portrait it spans the short edge with a
        /// 16:9 height, so 1080 wide gives 1080*9/16 = 607 pixels after integer division, and the
        /// bar returns. Needs _playerView, _appBar and the measured sizes set first.
        /// </summary>
        void AdjustForOrientation()
        {
            if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                _playerView.LayoutParameters.Width = _height;
                _playerView.LayoutParameters.Height = _width;

                //***Hide layout when video in landscape***
                _appBar.Visibility = ViewStates.Gone;
                Window.SetFlags(
                    WindowManagerFlags.Fullscreen, 
                    WindowManagerFlags.Fullscreen);
            }
            else
            {
                _playerView.LayoutParameters.Width = _width;
                _playerView.LayoutParameters.Height = _width * 9 / 16;

                //***Show layout when video in portrait***
                _appBar.Visibility = ViewStates.Visible;
                Window.ClearFlags(WindowManagerFlags.Fullscreen);
            }
        }
        /// <summary>
        /// Builds a streaming source from the resource's Url with the user agent made in OnCreate,
        /// then prepares and starts it; a null event or value is ignored. Preparing a new source
        /// replaces whatever the player held before.
        /// </summary>
        private void SetPlayerUrlInteraction_Requested(object sender, MvvmCross.Base.MvxValueEventArgs<LessonResource> e)
        {
            if (e == null)
                return;
            if (e.Value == null) return;

            Android.Net.Uri uri = Android.Net.Uri.Parse(e.Value.Url);
            DefaultDataSourceFactory dataSourceFactory = new DefaultDataSourceFactory(this, _userAgent);
            ExtractorMediaSource mediaSource = new ExtractorMediaSource(uri, dataSourceFactory, new DefaultExtractorsFactory(), null, null);

            _player.Prepare(mediaSource);
            _player.PlayWhenReady = true;
        }
        /// <summary>
        /// Plays media held in memory: the bytes are wrapped in a ByteArrayDataSource, opened,
        /// handed to DataSourceFactory, and the media source is built on the opened source's Uri
        /// before playback starts.
        /// </summary>
        private void SetPlayerBinaryInteraction_Requested(object sender, MvvmCross.Base.MvxValueEventArgs<byte[]> e)
        {
            var uri = Android.Net.Uri.Parse("");
            ByteArrayDataSource byteArrayDataSource = new ByteArrayDataSource(e.Value);
            byteArrayDataSource.Open(new DataSpec(uri));
            DataSourceFactory dataSourceFactory = new DataSourceFactory(byteArrayDataSource);

            ExtractorMediaSource mediaSource = new ExtractorMediaSource(byteArrayDataSource.Uri, dataSourceFactory, new DefaultExtractorsFactory(), null, null);

            _player.Prepare(mediaSource);
            _player.PlayWhenReady = true;
        }
        /// <summary>
        /// The spinner shows only while playback is wanted and the player is buffering; every other
        /// state, including buffering while paused, hides it.
        /// </summary>
        private void _playerEventListener_PlayerStateChanged(object sender, PlayerStateChangedEventArgs e)
        {
            if (e.PlayWhenReady && e.PlaybackState == Player.StateBuffering)
            {
                _loadingPB.Visibility = ViewStates.Visible;
            }
            else
            {
                _loadingPB.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region superclass
        /// <summary>
        /// The layout must be set before any FindViewById call, and the player is built only while
        /// the field is still empty.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.video_view);

            //player code
            InitToolbar(Resource.Id.tool_bar);

            _appBar = FindViewById<View>(Resource.Id.appBarLayout);
            _loadingPB = FindViewById<ProgressBar>(Resource.Id.pbPlayerLoading);
            _loadingPB.Visibility = ViewStates.Gone;
            _listLessonsRW = FindViewById<MvxRecyclerView>(Resource.Id.listLessons);

            // These one-way bindings push the view model's interaction objects into this
            // activity's properties, whose setters subscribe the playback handlers.
            var bindingSet = this.CreateBindingSet<CourseView, CourseViewModel>();
            bindingSet.Bind(this).For(v => v.SetPlayerUrlInteraction).To(vm => vm.SetPlayerUrlInteraction).OneWay();
            bindingSet.Bind(this).For(v => v.SetPlayerBinaryInteraction).To(vm => vm.SetPlayerBinaryInteraction).OneWay();
            bindingSet.Apply();

            if (_player == null)
            {
                // Size must be measured and the player view found before AdjustForOrientation,
                // which reads both.
                GetScreenSize();

                _playerView = FindViewById<PlayerView>(Resource.Id.playerView);
                AdjustForOrientation();

                _userAgent = Util.GetUserAgent(this, "lorveRix");

                // Adaptive track selection picks stream quality from measured bandwidth.
                var trackSelector = new DefaultTrackSelector(new AdaptiveTrackSelection.Factory(new DefaultBandwidthMeter()));
                _player = ExoPlayerFactory.NewSimpleInstance(this, trackSelector);

                _playerView.Player = _player;
                // The video keeps the view's width and its height follows the aspect ratio.
                _playerView.ResizeMode = AspectRatioFrameLayout.ResizeModeFixedWidth;
                _player.PlayWhenReady = true;

                // The listener's PlayerStateChanged event drives the loading spinner.
                _playerEventListener = new PlayerEventListener();
                _playerEventListener.PlayerStateChanged += _playerEventListener_PlayerStateChanged;
                _player.AddListener(_playerEventListener);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The player is stopped, its listener removed and the player released (its codecs and
            // threads freed) before both are disposed. Clearing the fields marks the activity as
            // having no player.
            _player.Stop();
            _player.RemoveListener(_playerEventListener);
            _player.Release();
            _playerEventListener.Dispose();
            _player.Dispose();
            _player = null;
            _playerEventListener = null;
        }
        /// <summary>
        /// Because the activity declares Orientation and ScreenSize changes as its own, rotation
        /// lands here instead of restarting it, so playback continues and only size and fullscreen
        /// state change.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            AdjustForOrientation();
        }
        #endregion

        #region Properties
        public IMvxInteraction<LessonResource> SetPlayerUrlInteraction
        {
            get => _setPlayerUrlInteraction;
            // The handler is removed from the previous interaction before subscribing to the new
            // one, so rebinding leaves one subscription and none on the old object.
            set
            {
                if (_setPlayerUrlInteraction != null)
                    _setPlayerUrlInteraction.Requested -= SetPlayerUrlInteraction_Requested;

                _setPlayerUrlInteraction = value;
                _setPlayerUrlInteraction.Requested += SetPlayerUrlInteraction_Requested;
            }
        }
        public IMvxInteraction<byte[]> SetPlayerBinaryInteraction
        {
            get => _setPlayerBinaryInteraction;
            // Same unsubscribe-then-subscribe pattern, for byte-array requests.
            set
            {
                if (_setPlayerBinaryInteraction != null)
                    _setPlayerBinaryInteraction.Requested -= SetPlayerBinaryInteraction_Requested;

                _setPlayerBinaryInteraction = value;
                _setPlayerBinaryInteraction.Requested += SetPlayerBinaryInteraction_Requested;
            }
        }
        #endregion
    }
}
