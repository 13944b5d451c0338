using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The tests share one MvvmCross IoC, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace lorveRix.Tests
{
    /// <summary>
    /// Points the app at the portal stand-in on this machine and the device at a data folder of
    /// its own, before any test touches them.
    /// </summary>
    internal static class TestEnvironment
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("LORVERIX_PORTAL_URL", "http://127.0.0.1");
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", Path.Combine(Path.GetTempPath(), "lorveRix-tests-" + Guid.NewGuid().ToString("N")));
        }
    }
}
