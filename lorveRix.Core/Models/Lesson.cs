namespace lorveRix.Core.Models
{
    /// <summary>
    /// A lesson video of a course; Url already carries the token the portal's files need.
    /// </summary>
    public class Lesson
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public int Order { get; set; }
    }
}
