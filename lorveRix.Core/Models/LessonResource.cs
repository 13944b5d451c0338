namespace lorveRix.Core.Models
{
    /// <summary>
    /// What the player opens: a stream URL, or a local file path when IsLocal.
    /// </summary>
    public class LessonResource
    {
        public string Url { get; set; }
        public bool IsLocal { get; set; }
    }
}
