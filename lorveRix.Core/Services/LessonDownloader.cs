/*
 * Downloads one lesson's video from Lesson.Url completely into memory while reporting fractional
 * progress. It then asks the API to count the download, and only if that succeeds writes the video
 * file and then the ".info" file under "{UserId}/lessons/". Completed is raised on success and on
 * each failure path, which is how ApplicationService drops the downloader from its table. Failures
 * other than a refused download are also thrown from Start, with network and disk-full errors
 * turned into LessonDownloaderException carrying a localized message.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Plugin.File;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace lorveRix.Core.Services
{
    public class LessonDownloader : ILessonDownloader
    {
        /// <summary>
        /// Chunk size for each read; progress is reported after every chunk.
        /// </summary>
        private static readonly int BufferSize = 4096;
        WebClient _webClient;

        IApplicationService _applicationService;
        IMvxFileStore _fileStore;
        ISystemInfoService _systemInfoService;
        IStorageService _storage;
        IClientApiService _clientApiService;
        public LessonDownloader(Lesson lesson, IApplicationService applicationService, IMvxFileStore fileStore, ISystemInfoService systemInfoService, IStorageService storage, IClientApiService clientApiService)
        {
            Lesson = lesson;

            _applicationService = applicationService;
            _fileStore = fileStore;
            _systemInfoService = systemInfoService;
            _storage = storage;
            _clientApiService = clientApiService;
        }

        public event EventHandler<LessonDownloaderEventArgs> Completed;
        public event EventHandler Started;
        public event EventHandler<float> ProgressEvent;

        public Lesson Lesson { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool IsDownloading { get; private set; }
        public IProgress<float> Progress { get; set; }

        /// <summary>
        /// A call made while a download is running returns at once. The progress argument replaces
        /// Progress for this run, and passing null turns reporting off.
        /// </summary>
        public async Task Start(IProgress<float> progress = null)
        {
            try
            {
                if (IsDownloading == true)
                {
                    return;
                }

                Progress = progress;
                IsCompleted = false;
                IsDownloading = true;
                Started?.Invoke(this, new EventArgs());

                using (_webClient = new WebClient())
                {
                    float receivedBytes = 0;
                    float totalBytes = 0;
                    var buffer = new byte[BufferSize];
                    using (var inputStream = await _webClient.OpenReadTaskAsync(new Uri(Lesson.Url)))
                    {
                        using (var output = new MemoryStream())
                        {
                            // Progress is receivedBytes divided by this total. For example, 2,048
                            // of 8,192 bytes reports 0.25.
                            totalBytes = int.Parse(_webClient.ResponseHeaders[HttpResponseHeader.ContentLength]);
                            while (true)
                            {
                                var bytesRead = await inputStream.ReadAsync(buffer, 0, buffer.Length);

                                // A read of zero bytes marks the end of the response body.
                                if (bytesRead == 0)
                                {
                                    await Task.Yield();
                                    break;
                                }

                                output.Write(buffer, 0, bytesRead);
                                receivedBytes += bytesRead;
                                Progress?.Report((receivedBytes / totalBytes));
                            }

                            // The server counts the download only after the whole body is in
                            // memory. Nothing is written to disk unless it accepts, so a refused
                            // download leaves no files.
                            var response = await _clientApiService.IncrementDownloadLesson(_applicationService.Token, _applicationService.UserCredentials.UserId, Lesson.Id);
                            if (response.Succeed == false)
                            {
                                // "cannot_download" is reported through Completed as
                                // ExeedLessonDownloadingException rather than thrown, so Start
                                // then finishes normally with IsCompleted set.
                                if (response.Error == "cannot_download")
                                {
                                    Completed?.Invoke(this, new LessonDownloaderEventArgs(Lesson, true, new ExeedLessonDownloadingException()));
                                }
                                else
                                {
                                    throw new LessonDownloaderException("ClientApiService.IncrementDownloadLesson() : " + response.Error);
                                }
                            }
                            else
                            {
                                // The video is written before the .info file because
                                // GetLessonState treats the .info file as proof of a finished
                                // download. The buffer is rewound because writing left its
                                // position at the end.
                                _fileStore.WriteFile(string.Format("{0}/lessons/{1}.{2}", _applicationService.UserCredentials.UserId, Lesson.Id, _systemInfoService.VideoExtention), (s) =>
                                {
                                    output.Position = 0;
                                    output.CopyTo(s);
                                });

                                _fileStore.WriteFile(string.Format("{0}/lessons/{1}.info", _applicationService.UserCredentials.UserId, Lesson.Id), Lesson.ObjectToByteArray());

                                Completed?.Invoke(this, new LessonDownloaderEventArgs(Lesson, false, null));
                            }
                        }
                    }
                }

                IsCompleted = true;
                IsDownloading = false;
                // Reports 0 once finished, resetting any progress display.
                Progress?.Report(0);
            }
            catch (WebException e)
            {
                Completed?.Invoke(this, new LessonDownloaderEventArgs(Lesson, true, e));

                // A full disk can surface wrapped inside a WebException. Either way the caller
                // gets a LessonDownloaderException with a localized message.
                if (e.InnerException is IOException && e.InnerException.Message.Contains("Disk full"))
                {
                    throw new LessonDownloaderException(Messages.DiskFullMessage);
                }
                throw new LessonDownloaderException(Messages.NetworkIssueMessage);
            }
            catch (IOException e)
            {
                Completed?.Invoke(this, new LessonDownloaderEventArgs(Lesson, true, e));

                if (e.Message.Contains("Disk full"))
                {
                    throw new LessonDownloaderException(Messages.DiskFullMessage);
                }
                throw e;
            }
            catch (Exception e)
            {
                Completed?.Invoke(this, new LessonDownloaderEventArgs(Lesson, true, e));

                throw e;
            }
        }
    }

    /// <summary>
    /// Carries a message from Messages for disk-full and network failures, or the API's error text
    /// when counting the download fails.
    /// </summary>
    public class LessonDownloaderException : Exception
    {
        public LessonDownloaderException(string message) : base(message)
        { }
    }
    /// <summary>
    /// Delivered through Completed, not thrown, when the server refuses the download.
    /// ApplicationService recognizes it by type alone and shows its own localized alert.
    /// </summary>
    public class ExeedLessonDownloadingException : LessonDownloaderException
    {
        public ExeedLessonDownloadingException() : base(string.Empty)
        {
        }
        public ExeedLessonDownloadingException(string message) : base(message)
        {
        }
    }
}
