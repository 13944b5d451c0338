/*
 * The three download states a lesson can be reported in.
 */
namespace lorveRix.Core.Services.Interface
{
    public enum LessonStates
    {
        NotDownloaded,
        Downloading,
        Downloaded
    }
}
