using System;

namespace lorveRix.Core.Models
{
    /// <summary>
    /// The dates of the current semester, as the portal gives them.
    /// </summary>
    public class Semester
    {
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
    }
}
