using System;

namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// list_semester's reply: the current semester's dates.
    /// </summary>
    public class APIResponseCurrentSemesterDates : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
    }
}
