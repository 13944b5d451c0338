/*
 * Read-only device and app facts. The first six properties share names with the device fields that
 * ClientApiService.Login sends, and the rest give app version, video extension and a message text.
 */
namespace lorveRix.Core.Services.Interface
{
    public interface ISystemInfoService
    {
        public string UUID { get; }

        public string AppID { get; }

        public string Name { get; }

        public string Model { get; }

        public string Platform { get; }

        public string Version { get; }

        public string AppVersion { get; }

        public string VideoExtention { get; }

        public string EmptyCoursesListOnlineModeMessage { get; }
    }
}
