// Stands in for MvvmCross.Plugin.ResxLocalization: texts from a resx resource set.
using MvvmCross.Localization;
using System.Resources;

namespace MvvmCross.Plugin.ResxLocalization
{
    /// <summary>Looks up "type.name", then "name", in the resources.</summary>
    public class MvxResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            return _resourceManager.GetString(typeKey + "." + name) ?? _resourceManager.GetString(name);
        }
    }
}
