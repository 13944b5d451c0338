using lorveRix.Core.Models;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// App-wide session state: credentials, token, courses, lessons, semester and the lesson
    /// download registry.
    /// </summary>
    public interface IApplicationService
    {
        bool DiskFullWarning { get; }
        
        /// <summary>
        /// Returns true if a user is logged in, use this property to replace things like username != null, etc..
        /// </summary>
        bool IsAuthenticated { get; }

        bool IsConnected { get; }

        bool IsOfflineMode { get; set; }

        /// <summary>
        /// Do not use this for check if user is logged in, use IsAuthenticated
        /// </summary>
        string Token { get; set; }

        UserCredentials UserCredentials { get; }

        UserInfo User { get; }

        List<Course> Courses { get; }

        List<Lesson> Lessons { get; }


        /// <summary>
        /// The returned bool reports whether startup state could be set up.
        /// </summary>
        Task<bool> Initialize();

        Task StoreKey(string key);

        Task StoreUserCredentials(UserCredentials userCredentials);

        Task StoreUser(UserInfo user);

        Task LoadKey();

        Task LoadUserCredentials();

        Task LoadUser();

        Task Unload();

        /// <summary>
        /// Returns the downloader that handles this lesson.
        /// </summary>
        ILessonDownloader GetLessonDownloader(Lesson lesson);

        bool IsAnyLessonDownloaderExist();

        Lesson GetLesson(int id);

        /// <summary>
        /// Returns the lesson video bytes.
        /// </summary>
        Task<byte[]> GetLessonVideo(int id);

        LessonStates GetLessonState(int id);

        Task DeleteLesson(int id);

        Task StoreCourses(List<Course> courses);

        Task LoadCourses();

        Task<bool> CheckConnectivity();

        Task<bool> CheckDiskFullWarning();

        Semester CurrentSemester { get; }

        Task StoreSemester(Semester semester);

        /// <summary>
        /// Returns false when no semester could be loaded.
        /// </summary>
        Task<bool> LoadSemester();

        Task ClearAllStoredLessons();

        DateTime LastTimeConnected { get; }
        Task StoreLastTimeConnected();
        /// <summary>
        /// Returns false when no stored time exists.
        /// </summary>
        Task<bool> LoadLastTimeConnected();
    }
}
