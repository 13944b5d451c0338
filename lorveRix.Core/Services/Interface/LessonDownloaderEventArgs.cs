/*
 * Carries the outcome of one lesson download to Completed subscribers: the lesson, whether it
 * failed, and the exception involved, which is null on success.
 */
using lorveRix.Core.Models;
using System;

namespace lorveRix.Core.Services.Interface
{
    public class LessonDownloaderEventArgs : EventArgs
    {
        public LessonDownloaderEventArgs(Lesson lesson, bool failed, Exception error)
        {
            Lesson = lesson;
            Failed = failed;
            Error = error;
        }

        public Lesson Lesson { get; private set; }
        public bool Failed { get; private set; }
        public Exception Error { get; private set; }
    }
}
