// Stands in for MvvmCross.Logging: logs written to the debug output.
using System;
using System.Diagnostics;

namespace MvvmCross.Logging
{
    /// <summary>Gives a log per type.</summary>
    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor<T>();
    }

    /// <summary>A log.</summary>
    public interface IMvxLog
    {
        void Trace(string message);
        void Warn(string message);
        void Error(string message);
    }

    /// <summary>Logs to System.Diagnostics.Debug, named by type.</summary>
    public class MvxLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor(Type type) => new DebugLog(type.Name);

        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));

        /// <summary>One type's log.</summary>
        private class DebugLog : IMvxLog
        {
            private readonly string _name;

            public DebugLog(string name)
            {
                _name = name;
            }

            public void Trace(string message) => Debug.WriteLine($"{_name} trace: {message}");

            public void Warn(string message) => Debug.WriteLine($"{_name} warn: {message}");

            public void Error(string message) => Debug.WriteLine($"{_name} error: {message}");
        }
    }
}
