using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// Published offline when a course's last downloaded lesson is deleted, so the course list drops it.
    /// </summary>
    public class DeleteCourseMessage : MvxMessage
    {
        public DeleteCourseMessage(object sender, int courseId) : base(sender)
        {
            CourseId = courseId;
        }

        public int CourseId { get; private set; }
    }
}
