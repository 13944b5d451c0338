/*
 * Helpers.ConvertTo turns each entry into a Course, using fullname as Title and the entry's list
 * position as Order; shortname is never copied.
 */
namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// One course of core_enrol_get_users_courses.
    /// </summary>
    public class ApiResponseCourse
    {
        public int id { get; set; }
        public string shortname { get; set; }
        public string fullname { get; set; }
        public string summary { get; set; }
    }
}
