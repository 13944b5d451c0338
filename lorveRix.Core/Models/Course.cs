namespace lorveRix.Core.Models
{
    /// <summary>
    /// A course of the user's class; offline, LessonsCount counts its downloaded lessons.
    /// </summary>
    public class Course
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string ImageUrl { get; set; }
        public int Order { get; set; }
        public int LessonsCount { get; set; }
    }
}
