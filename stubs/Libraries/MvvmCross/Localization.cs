// Stands in for MvvmCross.Localization: text lookup by namespace, type and name.
namespace MvvmCross.Localization
{
    /// <summary>Finds a text.</summary>
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    /// <summary>Text lookup bound to one namespace and type.</summary>
    public interface IMvxLanguageBinder
    {
        string GetText(string key);
    }

    /// <summary>Asks the registered text provider for its namespace and type.</summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceKey;
        private readonly string _typeKey;

        public MvxLanguageBinder(string namespaceKey, string typeKey)
        {
            _namespaceKey = namespaceKey;
            _typeKey = typeKey;
        }

        public string GetText(string key) => Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText(_namespaceKey, _typeKey, key);
    }
}
