// Stands in for MvvmCross: the static Mvx entry point.
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>Holds the app's IoC container.</summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; }
    }
}
