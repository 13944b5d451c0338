using System.Collections.Generic;

namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// mod_resource_get_resources' reply: the lessons of a course.
    /// </summary>
    public class ApiResponseLessons
    {
        public List<ApiResponseLesson> resources { get; set; }
    }
}
