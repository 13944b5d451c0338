/*
 * Downloads one lesson, raising Started, ProgressEvent and Completed, and exposing IsDownloading
 * and IsCompleted flags. Start takes an optional IProgress<float> and returns a Task to await.
 */
using lorveRix.Core.Models;
using System;
using System.Threading.Tasks;

namespace lorveRix.Core.Services.Interface
{
    public interface ILessonDownloader
    {
        public event EventHandler Started;

        public event EventHandler<LessonDownloaderEventArgs> Completed;

        public event EventHandler<float> ProgressEvent;

        public Lesson Lesson { get; }

        public bool IsCompleted { get; }

        public bool IsDownloading { get; }

        public IProgress<float> Progress { get; set; }

        public Task Start(IProgress<float> progress = null);
    }
}
