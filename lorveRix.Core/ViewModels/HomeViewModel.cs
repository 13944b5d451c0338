/*
 * Builds the home screen's course list and wraps each course in a CourseListitemViewModel. When
 * not offline, courses come from the portal, each is given its image URL, and the list is saved
 * through the application service; offline, the saved courses are reloaded and only those with
 * lessons are kept. Prepare must run before the commands or the delete handling exist: it creates
 * the open-course and open-menu commands and subscribes to DeleteCourseMessage, and ViewDestroy
 * releases that subscription. Initialize loads every course, and its failures go to the base
 * class's OnException, as navigation failures do.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace lorveRix.Core.ViewModels
{
    /// <summary>
    /// Lists the user's courses: online from the portal, with their images, stored for offline use;
    /// offline, the stored courses that still have downloaded lessons.
    /// </summary>
    public class HomeViewModel : BaseViewModel, IHomeViewModel
    {
        private IClientApiService _clientApiService;
        private ISystemInfoService _systemInfoService;
        private MvxSubscriptionToken _deleteCourseSubscriptionToken;

        private MvxObservableCollection<CourseListitemViewModel> _courses;
        private string _emptyMessage;
        private MvxNotifyTask _openCourseTask;
        private MvxNotifyTask _openMenuTask;

        public HomeViewModel(IClientApiService clientApiService, ISystemInfoService systemInfoService, IApplicationService applicationService,
            IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;
            _systemInfoService = systemInfoService;

            Title = Messages.HomeViewTitle;
        }

        public override void Prepare()
        {
            OpenCourseCommand = new MvxCommand<CourseListitemViewModel>((course) =>
            {
                // MvxNotifyTask runs the navigation and passes any exception to OnException
                // instead of throwing it; the task is kept in OpenCourseTask, whose setter raises
                // a property change.
                OpenCourseTask = MvxNotifyTask.Create(() => NavigationService.Navigate<CourseViewModel, Course>(course.Course), OnException);
            });
            OpenMenuCommand = new MvxCommand(() =>
            {
                OpenMenuTask = MvxNotifyTask.Create(() => NavigationService.Navigate<MenuViewModel>(), OnException);
            });

            // The offline list drops a course once its last downloaded lesson is deleted.
            _deleteCourseSubscriptionToken = Messenger.Subscribe<DeleteCourseMessage>((msg) =>
            {
                // Courses is still null if a message arrives before the first load, hence the null
                // check; with duplicate ids only the first match is removed, and an unknown id
                // changes nothing.
                var course = Courses?.FirstOrDefault(c => c.Id == msg.CourseId);
                if (course != null)
                {
                    Courses.Remove(course);
                }
            });
        }

        public override async Task Initialize()
        {
            try
            {
                await LoadCourses();
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public Task LoadCourses()
        {
            // int.MaxValue makes the Take calls in the overload below keep every course.
            return LoadCourses(int.MaxValue);
        }

        public async Task LoadCourses(int count)
        {
            var courses = new List<Course>();
            if (!ApplicationService.IsOfflineMode)
            {
                // Take runs before the image loop, so only the first count courses cost an image
                // request; with count 0 the list is empty and the empty message is shown.
                courses = (await _clientApiService.GetUserCourses(ApplicationService.Token, ApplicationService.UserCredentials.UserId)).ConvertTo().Take(count).ToList();
                foreach (var course in courses)
                {
                    // The image requests are awaited one after another; if one throws, nothing is
                    // stored and Courses keeps its earlier value.
                    course.ImageUrl = await _clientApiService.GetUserCourseImageUrl(course.Order, course.Id, ApplicationService.Token);
                }
                // Only the taken courses are stored: after LoadCourses(3), the offline list can
                // hold at most those three.
                await ApplicationService.StoreCourses(courses);

                // A non-empty result clears an earlier message; the offline branch leaves
                // EmptyMessage as it was.
                EmptyMessage = courses.Count == 0 ? _systemInfoService.EmptyCoursesListOnlineModeMessage : null;
            }
            else
            {
                await ApplicationService.LoadCourses();
                if (ApplicationService.Courses != null)
                {
                    // The filter runs before Take: of 5 stored courses where 2 have lessons, count
                    // 1 keeps the first of those 2.
                    courses = ApplicationService.Courses.Where(c => c.LessonsCount > 0).Take(count).ToList();
                }
            }

            // A new collection replaces the old one, so SetProperty raises a change for Courses
            // even if the items are equal.
            Courses = new MvxObservableCollection<CourseListitemViewModel>(courses.Select(c => new CourseListitemViewModel(c) { ImageUrl = c.ImageUrl }));
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            Messenger.Unsubscribe<DeleteCourseMessage>(_deleteCourseSubscriptionToken);
        }

        #region Properties
        public MvxObservableCollection<CourseListitemViewModel> Courses
        {
            get => _courses;
            set => SetProperty(ref _courses, value);
        }

        /// <summary>
        /// Set when the portal lists no course for the user.
        /// </summary>
        public string EmptyMessage
        {
            get => _emptyMessage;
            set => SetProperty(ref _emptyMessage, value);
        }

        public MvxNotifyTask OpenCourseTask
        {
            get => _openCourseTask;
            private set => SetProperty(ref _openCourseTask, value);
        }

        public MvxCommand<CourseListitemViewModel> OpenCourseCommand { get; private set; }

        public MvxNotifyTask OpenMenuTask
        {
            get => _openMenuTask;
            private set => SetProperty(ref _openMenuTask, value);
        }

        public IMvxCommand OpenMenuCommand { get; private set; }
        #endregion
    }
}
