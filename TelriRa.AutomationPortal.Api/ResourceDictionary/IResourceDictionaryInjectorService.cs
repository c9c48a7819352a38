/*
 * Declares a service for WPF resource dictionaries: it is given a merged-dictionaries collection,
 * accepts dictionaries as objects or file paths, and looks up data templates by key.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace TelriRa.AutomationPortal.Api.ResourceDictionary
{
    public interface IResourceDictionaryInjectorService
    {
        void Initialize(Collection<System.Windows.ResourceDictionary> mergedDictionaries);

        void RegisterResourceDictionary(System.Windows.ResourceDictionary resourceDictionary);

        void LoadAndRegisterResourceDictionary(string path);

        void AddToMergedDictionaries(string resourceDictionaryPath);

        DataTemplate GetDataTemplate(string key);
    }
}
