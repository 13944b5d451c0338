/*
 * Holds one lesson row and its download state, shown through three flags: IsDownloaded,
 * IsDownloading and NotDownload. These flags change through the download and delete commands and
 * through an ILessonDownloader the item follows. Download first asks the portal whether the user
 * may download the lesson. If it may, the item gets a downloader from the application service,
 * subscribes to its Completed event and becomes its progress receiver, so Report updates Progress.
 * Completion sets the flags from the event's Failed value, Delete clears the downloaded state, and
 * failures of either command reach OnException, which picks the alert by exception type.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace lorveRix.Core.ViewModels
{
    /// <summary>
    /// A lesson of the course list with its download state; downloads after the portal allows it
    /// and follows the downloader, reporting its progress here.
    /// </summary>
    public class LessonListItemViewModel : MvxNotifyPropertyChanged, IProgress<float>
    {
        private Lesson _lesson;
        private IApplicationService _applicationService;
        private IClientApiService _clientApiService;
        private ILessonDownloader _downloader;

        /// <summary>
        /// Neither constructor sets IsDownloaded or NotDownload; they start false until a command,
        /// a completion or a caller sets them.
        /// </summary>
        private bool _isDownloaded;
        private bool _isDownloading;
        private bool _notDownload;
        private Color _backgroundColor = Color.White;
        private float _progress;
        private MvxNotifyTask _downloadTask;
        private MvxNotifyTask _deleteTask;

        public LessonListItemViewModel(Lesson lesson, IApplicationService applicationService, IClientApiService clientApiService)
        {
            _lesson = lesson;
            _applicationService = applicationService;
            _clientApiService = clientApiService;

            // MvxNotifyTask catches the exceptions of Download and Delete and hands them to
            // OnException, so a failing command does not throw.
            DownloadCommand = new MvxCommand(() => { DownloadTask = MvxNotifyTask.Create(() => Download(), OnException); });
            DeleteCommand = new MvxCommand(() => { DeleteTask = MvxNotifyTask.Create(() => Delete(), OnException); });
        }

        /// <summary>
        /// For a lesson whose download is running: this item takes over its progress and end.
        /// </summary>
        public LessonListItemViewModel(Lesson lesson, ILessonDownloader downloader, IApplicationService applicationService, IClientApiService clientApiService)
            : this(lesson, applicationService, clientApiService)
        {
            // The download is already running here, so the item only attaches to it and never
            // calls Start.
            IsDownloading = true;
            Follow(downloader);
        }

        void Follow(ILessonDownloader downloader)
        {
            _downloader = downloader;
            // Assigning Progress makes this item the downloader's progress receiver, so Report
            // below gets its values.
            _downloader.Progress = this;
            _downloader.Completed += Downloader_Completed;
        }

        private void Downloader_Completed(object sender, LessonDownloaderEventArgs e)
        {
            // The handler removes itself, so each Follow yields one completion; for example,
            // Failed true gives IsDownloading false, IsDownloaded false and NotDownload true.
            _downloader.Completed -= Downloader_Completed;

            IsDownloading = false;
            IsDownloaded = !e.Failed;
            NotDownload = e.Failed;
        }

        async Task Download()
        {
            var check = await _clientApiService.CheckDownloadLesson(_applicationService.Token, _applicationService.UserCredentials.UserId, Id);
            // A refused check shows an alert and returns before any flag changes or any downloader
            // is requested.
            if (!check.Succeed)
            {
                UserDialogs.Instance.Alert(Messages.ExeedLessonDownloadingMessage, Title, Messages.OkMessage);
                return;
            }

            // Both flags change before the downloader is obtained, so the row shows a download in
            // progress while Start runs.
            IsDownloading = true;
            NotDownload = false;

            var downloader = _applicationService.GetLessonDownloader(_lesson);
            // Follow comes before Start so that progress reports and completion from the very
            // start of the download are caught.
            Follow(downloader);
            await downloader.Start(this);
        }

        async Task Delete()
        {
            await _applicationService.DeleteLesson(Id);

            // The flags change only after DeleteLesson completes; if it throws, the row still
            // shows the lesson as downloaded.
            IsDownloaded = false;
            NotDownload = true;
        }

        /// <summary>
        /// The explicit implementation is the only route to the private Progress setter from
        /// outside this class.
        /// </summary>
        void IProgress<float>.Report(float value)
        {
            Progress = value;
        }

        void OnException(Exception exception)
        {
            // A LessonDownloaderException shows its own message under the lesson title; an
            // ApiException shows the network message; anything else shows the generic error.
            if (exception is LessonDownloaderException)
            {
                UserDialogs.Instance.Alert(exception.Message, Title, Messages.OkMessage);
            }
            else if (exception is ApiException)
            {
                UserDialogs.Instance.Alert(Messages.NetworkIssueMessage, Messages.ErrorTitle, Messages.OkMessage);
            }
            else
            {
                UserDialogs.Instance.Alert(Messages.UnhandledExceptionMessage, Messages.ErrorTitle, Messages.OkMessage);
            }
        }

        #region Properties
        public int Id => _lesson.Id;
        public string Title => _lesson.Title;
        public string Url => _lesson.Url;

        public bool IsDownloaded
        {
            get => _isDownloaded;
            set => SetProperty(ref _isDownloaded, value);
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }

        /// <summary>
        /// NotDownload is not simply the opposite of IsDownloaded: during a download both are
        /// false, and it becomes true only after a failed download or a delete.
        /// </summary>
        public bool NotDownload
        {
            get => _notDownload;
            set => SetProperty(ref _notDownload, value);
        }

        /// <summary>
        /// White until the course screen selects this lesson.
        /// </summary>
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        /// <summary>
        /// The running download's share received, from 0 to 1.
        /// </summary>
        public float Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public MvxNotifyTask DownloadTask
        {
            get => _downloadTask;
            private set => SetProperty(ref _downloadTask, value);
        }

        public IMvxCommand DownloadCommand { get; private set; }

        public MvxNotifyTask DeleteTask
        {
            get => _deleteTask;
            private set => SetProperty(ref _deleteTask, value);
        }

        public IMvxCommand DeleteCommand { get; private set; }
        #endregion
    }
}
