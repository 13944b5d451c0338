using System.Collections.Generic;

namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// One resource of a course: a lesson with its video among contentfiles.
    /// </summary>
    public class ApiResponseLesson
    {
        public int id { get; set; }
        public int course { get; set; }
        public string name { get; set; }
        public List<ApiResponseContentFile> contentfiles { get; set; }
    }
}
