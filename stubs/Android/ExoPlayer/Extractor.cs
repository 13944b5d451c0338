// Stands in for Com.Google.Android.Exoplayer2.Extractor: the container format readers (the stand-in reads raw bytes).
namespace Com.Google.Android.Exoplayer2.Extractor
{
    /// <summary>Gives the readers of media formats.</summary>
    public interface IExtractorsFactory
    {
    }

    /// <summary>The default readers.</summary>
    public class DefaultExtractorsFactory : Java.Lang.Object, IExtractorsFactory
    {
    }
}
