// Stands in for the course portal: its data (classes, courses, lessons, limits, semester) and its state (users, devices, counters, reports).
using System;
using System.Collections.Generic;

namespace Stubs.Portal
{
    /// <summary>
    /// Everything the portal knows: read from the data file, changed by the requests, and saved to the state file when one is given.
    /// </summary>
    public class PortalData
    {
        public PortalLimits Limits { get; set; }
        public PortalSemester Semester { get; set; }
        public List<PortalClass> Classes { get; set; } = new List<PortalClass>();
        public List<PortalUser> Users { get; set; } = new List<PortalUser>();
        public List<PortalErrorReport> ErrorReports { get; set; } = new List<PortalErrorReport>();
    }

    /// <summary>
    /// The limits an account lives by.
    /// </summary>
    public class PortalLimits
    {
        public int DevicesPerAccount { get; set; }
        public int RemovalsPerSemester { get; set; }
        public int DownloadsPerLesson { get; set; }
    }

    /// <summary>
    /// The current semester's dates; subscriptions end with it.
    /// </summary>
    public class PortalSemester
    {
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
    }

    /// <summary>
    /// A class a user registers in, with its courses.
    /// </summary>
    public class PortalClass
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<PortalCourse> Courses { get; set; } = new List<PortalCourse>();
    }

    /// <summary>
    /// A course with its overview image's file name (null: it has none) and its lessons.
    /// </summary>
    public class PortalCourse
    {
        public int Id { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public string Summary { get; set; }
        public string Image { get; set; }
        public List<PortalLesson> Lessons { get; set; } = new List<PortalLesson>();
    }

    /// <summary>
    /// A lesson: its video is Size blank bytes served under FileName.
    /// </summary>
    public class PortalLesson
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public int Size { get; set; }
    }

    /// <summary>
    /// An account: its devices, its device removals this semester, its downloads per lesson id, its subscription.
    /// </summary>
    public class PortalUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Class { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<PortalDevice> Devices { get; set; } = new List<PortalDevice>();
        public int Removals { get; set; }
        public Dictionary<int, int> Downloads { get; set; } = new Dictionary<int, int>();
        public PortalSubscription Subscription { get; set; }
    }

    /// <summary>
    /// A device bound to an account by signing in; its token is the account's key from that device.
    /// </summary>
    public class PortalDevice
    {
        public int Id { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// An activated store purchase.
    /// </summary>
    public class PortalSubscription
    {
        public string Class { get; set; }
        public string Receipt { get; set; }
        public string TransactionId { get; set; }
        public DateTime Date { get; set; }
        public DateTime Ends { get; set; }
    }

    /// <summary>
    /// An error report sent by the app.
    /// </summary>
    public class PortalErrorReport
    {
        public int UserId { get; set; }
        public string ErrorMessage { get; set; }
        public string ExtraInfo { get; set; }
        public string ErrorSource { get; set; }
        public string ErrorStackTrace { get; set; }
        public string ModelApp { get; set; }
        public DateTime Date { get; set; }
    }
}
