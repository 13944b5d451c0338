using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// Published offline when a downloaded lesson is deleted, so lists drop it.
    /// </summary>
    public class DeleteLessonMessage : MvxMessage
    {
        public DeleteLessonMessage(object sender, int lessonId) : base(sender)
        {
            LessonId = lessonId;
        }

        public int LessonId { get; private set; }
    }
}
