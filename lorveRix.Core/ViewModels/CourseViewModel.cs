/*
 * Shows one course's lessons and chooses what the player plays. Prepare stores the course and
 * subscribes to lesson deletions and connectivity changes. Initialize then builds Lessons, either
 * from the API with each row marked by its download state or, when offline, from the lessons
 * already stored for this course. PlayLessonCommand runs PlayLesson, which moves the highlight to
 * the tapped row and raises SetPlayerUrlInteraction with a local file path or the remote URL.
 * Lessons is shared with the deletion handler, so both lock on it; ViewDestroy drops both
 * subscriptions.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace lorveRix.Core.ViewModels
{
    public class CourseViewModel : BaseViewModel, IMvxViewModel<Models.Course>
    {
        private IClientApiService _clientApiService;
        private IMvxFileStore _fileStore;
        ISystemInfoService _systemInfoService;
        /// <summary>
        /// Held so ViewDestroy can unsubscribe; MvvmCross messenger subscriptions are weak by
        /// default, so keeping the token also keeps the handler alive.
        /// </summary>
        private MvxSubscriptionToken _deleteLessonSubscriptionToken;
        private MvxSubscriptionToken disconnectionSubscriptionToken;

        public CourseViewModel(IApplicationService applicationService,
            IClientApiService clientApiService,
            IMvxFileStore fileStore,
            IMvxMessenger messenger,
            IErrorService errorService,
            IMvxNavigationService navigationService,
            IMvxLogProvider logProvider,
            ISystemInfoService systemInfoService) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;
            _fileStore = fileStore;
            _systemInfoService = systemInfoService;

            // Each tap wraps PlayLesson in an MvxNotifyTask whose errors go to OnException instead
            // of escaping the command.
            PlayLessonCommand = new MvxCommand<LessonListItemViewModel>((lesson) => { PlayLessonTask = MvxNotifyTask.Create(() => PlayLesson(lesson), OnException); });

        }

        private Models.Course _course;
        private MvxObservableCollection<LessonListItemViewModel> _lessons;
        private LessonListItemViewModel _selectedLesson;
        private string _selectedLessonTitle;
        /// <summary>
        /// -1 means no row is selected; PlayLesson compares against it so that tapping the selected
        /// row does nothing.
        /// </summary>
        private int _selectedLessonIndex = -1;

        private MvxNotifyTask _playLessonTask;

        private MvxInteraction<LessonResource> _setPlayerUrl = new MvxInteraction<LessonResource>();
        private MvxInteraction<byte[]> _setPlayerBinary = new MvxInteraction<byte[]>();

        public void Prepare(Models.Course parameter)
        {
            _course = parameter;

            // Subscribed in Prepare, before Initialize runs, so a deletion can arrive while
            // Lessons is still null.
            _deleteLessonSubscriptionToken = Messenger.Subscribe<DeleteLessonMessage>((msg) =>
            {
                // Locks on Lessons because removals may arrive from another thread; until
                // Initialize has set Lessons, or when it failed, there is no list to remove from.
                if (Lessons == null)
                {
                    return;
                }
                lock (Lessons) 
                { 
                    var lesson = Lessons.FirstOrDefault(l => l.Id == msg.LessonId);
                    if (lesson != null)
                    {
                        Lessons.Remove(lesson);
                        // The selected lesson may have moved up a row, or be gone (-1).
                        SelectedLessonIndex = Lessons.IndexOf(_selectedLesson);
                    }
                }
            }
            );

            // Any ConnectivityStateMessage closes this screen, whatever its value. An API error in
            // Initialize publishes one through OnException, so that error closes the screen too.
            disconnectionSubscriptionToken = Messenger.Subscribe<ConnectivityStateMessage>((msg) =>
            {
                NavigationService.Close(this);
            }
            );
        }

        public override async Task Initialize()
        {
            try
            {

                var lessonslist = new MvxObservableCollection<LessonListItemViewModel>();
                // Online, lessons arrive in API order and each row's state comes from
                // ApplicationService; offline, only the stored lessons of this course appear,
                // sorted by Order.
                if (!ApplicationService.IsOfflineMode)
                {
                    var lessons = await _clientApiService.GetUserLessons(_course.Id, ApplicationService.Token);
                    foreach (var lesson in lessons.ConvertTo(ApplicationService.Token))
                    {
                        switch (ApplicationService.GetLessonState(lesson.Id))
                        {
                            case LessonStates.Downloading:
                                // A lesson that is mid-download gets the downloader
                                // ApplicationService holds for it; no state flags are set here.
                                lessonslist.Add(new LessonListItemViewModel(lesson, ApplicationService.GetLessonDownloader(lesson), ApplicationService, _clientApiService));
                                break;
                            case LessonStates.Downloaded:
                                lessonslist.Add(new LessonListItemViewModel(lesson, ApplicationService, _clientApiService)
                                {
                                    IsDownloaded = true,
                                    IsDownloading = false,
                                    NotDownload = false
                                });
                                break;
                            case LessonStates.NotDownloaded:
                            // Any unrecognised state falls through to the not-downloaded row.
                            default:
                                lessonslist.Add(new LessonListItemViewModel(lesson, ApplicationService, _clientApiService)
                                {
                                    IsDownloaded = false,
                                    IsDownloading = false,
                                    NotDownload = true
                                });
                                break;
                        }
                    }
                }
                else
                {
                    if (ApplicationService.Lessons != null)
                    {
                        // add downloaded Lessons
                        foreach (var lesson in ApplicationService.Lessons.Where(l => l.CourseId == _course.Id).OrderBy(l => l.Order))
                        {
                            lessonslist.Add(new LessonListItemViewModel(lesson, ApplicationService, _clientApiService)
                            {
                                IsDownloaded = true,
                                IsDownloading = false,
                                NotDownload = false
                            });
                        }
                    }
                }

                // Lessons is assigned once, after the whole list is built, so bindings and the
                // deletion handler see either null or a complete list.
                Lessons = new MvxObservableCollection<LessonListItemViewModel>(lessonslist);
            }
            catch (Exception ex)
            {
                // Failures leave Lessons null, so the list shows nothing to play and the delete
                // handler has nothing to remove.
                OnException(ex);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // Ends both handlers made in Prepare, so a closed screen no longer reacts to deletions
            // or connectivity changes.
            Messenger.Unsubscribe<DeleteLessonMessage>(_deleteLessonSubscriptionToken);
            Messenger.Unsubscribe<ConnectivityStateMessage>(disconnectionSubscriptionToken);
        }

        Task PlayLesson(LessonListItemViewModel lesson)
        {
            // Shares the lock with the deletion handler, so the index is found and used on the
            // same list contents. Example: with rows A, B, C and B selected (index 1), tapping C
            // gives index 2, B turns white, C turns sky blue and SelectedLessonIndex becomes 2;
            // tapping C again returns early.
            lock (Lessons)
            {
                var newSelectedLessonIndex = Lessons.IndexOf(lesson);
                // -1 covers a lesson that is no longer in the list, such as one just removed by a
                // DeleteLessonMessage.
                if (SelectedLessonIndex == newSelectedLessonIndex || newSelectedLessonIndex == -1)
                {
                    return Task.CompletedTask;
                }

                // set current selected to white
                if (SelectedLessonIndex != -1)
                {
                    Lessons[SelectedLessonIndex].BackgroundColor = Color.White;
                }

                // set new selected 
                _selectedLesson = lesson;
                SelectedLessonTitle = lesson.Title;
                SelectedLessonIndex = newSelectedLessonIndex;
                Lessons[SelectedLessonIndex].BackgroundColor = Color.SkyBlue;
            }

            // Downloaded lessons play from the file-store path userId/lessons/lessonId.extension,
            // resolved to a native path; all others stream from the lesson's own Url.
            if(lesson.IsDownloaded)
            {
                // local url
                _setPlayerUrl.Raise(new LessonResource()
                {
                    Url = _fileStore.NativePath($"{ApplicationService.UserCredentials.UserId}/lessons/{lesson.Id}.{_systemInfoService.VideoExtention}"),
                    IsLocal = true
                });
            }
            else
            {
                _setPlayerUrl.Raise(new LessonResource()
                {
                    Url = lesson.Url,
                    IsLocal = false
                });
            }

            // The work is synchronous; a completed task is returned to fit MvxNotifyTask.Create.
            return Task.CompletedTask;
        }

        public MvxObservableCollection<LessonListItemViewModel> Lessons { get => _lessons; set => SetProperty(ref _lessons, value); }
        public string SelectedLessonTitle { get => _selectedLessonTitle; set => SetProperty(ref _selectedLessonTitle, value); }
        public int SelectedLessonIndex { get => _selectedLessonIndex; set => SetProperty(ref _selectedLessonIndex, value); }
        public MvxNotifyTask PlayLessonTask
        {
            get => _playLessonTask;
            set => SetProperty(ref _playLessonTask, value);
        }
        public MvxCommand<LessonListItemViewModel> PlayLessonCommand { get; set; }
        public IMvxInteraction<LessonResource> SetPlayerUrlInteraction => _setPlayerUrl;
        public IMvxInteraction<byte[]> SetPlayerBinaryInteraction => _setPlayerBinary;

    }
}
