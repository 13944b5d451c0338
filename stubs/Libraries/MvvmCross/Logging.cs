// Stands in for MvvmCross.Logging: the log provider view models are given; nothing here writes to it.
namespace MvvmCross.Logging
{
    /// <summary>Gives logs to view models.</summary>
    public interface IMvxLogProvider
    {
    }

    /// <summary>The registered log provider.</summary>
    public class MvxLogProvider : IMvxLogProvider
    {
    }
}
