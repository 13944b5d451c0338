using System.Resources;

namespace lorveRix.Core.Localization
{
    /// <summary>
    /// The app's text resources (Strings.resx), written as a designer file would be; App hands
    /// ResourceManager to the text provider.
    /// </summary>
    public class Strings
    {
        static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("lorveRix.Core.Localization.Strings", typeof(Strings).Assembly));
    }
}
