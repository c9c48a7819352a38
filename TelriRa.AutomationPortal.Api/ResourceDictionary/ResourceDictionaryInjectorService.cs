using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace TelriRa.AutomationPortal.Api.ResourceDictionary
{
    /// <summary>
    /// Keeps the resource dictionaries that devices and plug-ins bring (device data templates, device-editor parts, views)
    /// and merges them into the dictionaries given to <see cref="Initialize"/> (the workspace designer's), also those
    /// registered before. Data templates are looked up by key in the registered dictionaries, newest first.
    /// </summary>
    [Export(typeof(IResourceDictionaryInjectorService))]
    internal class ResourceDictionaryInjectorService : IResourceDictionaryInjectorService
    {
        /// <summary>
        /// Kept in registration order. GetDataTemplate searches from the end, so a later dictionary
        /// overrides an earlier one with the same key.
        /// </summary>
        private readonly List<System.Windows.ResourceDictionary> m_Dictionaries = new List<System.Windows.ResourceDictionary>();
        /// <summary>
        /// Compared ignoring case, so one path written in two casings loads only once.
        /// </summary>
        private readonly HashSet<string> m_LoadedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Collection<System.Windows.ResourceDictionary> m_MergedDictionaries;

        /// <summary>
        /// Replays earlier registrations into the new collection. Merge skips dictionaries the
        /// collection already holds.
        /// </summary>
        public void Initialize(Collection<System.Windows.ResourceDictionary> mergedDictionaries)
        {
            m_MergedDictionaries = mergedDictionaries;
            foreach (var dictionary in m_Dictionaries)
            {
                Merge(dictionary);
            }
        }

        public void RegisterResourceDictionary(System.Windows.ResourceDictionary resourceDictionary)
        {
            // Registering the same instance again does nothing. A different instance with the same
            // content is added again.
            if (resourceDictionary == null || m_Dictionaries.Contains(resourceDictionary))
            {
                return;
            }

            m_Dictionaries.Add(resourceDictionary);
            Merge(resourceDictionary);
        }

        /// <param name="path">A pack URI or the path of a loose XAML file; nothing happens for null or a path loaded before.</param>
        public void LoadAndRegisterResourceDictionary(string path)
        {
            if (string.IsNullOrEmpty(path) || m_LoadedPaths.Contains(path))
            {
                return;
            }

            var dispatcher = Application.Current?.Dispatcher;
            // Dictionaries are created and merged on the UI thread. Other threads marshal the call
            // and block until it has finished.
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => LoadAndRegisterResourceDictionary(path));
                return;
            }

            var dictionary = new System.Windows.ResourceDictionary { Source = new Uri(path, UriKind.RelativeOrAbsolute) };
            // Marked as loaded only after setting Source succeeded, so a path whose load throws
            // can be tried again.
            m_LoadedPaths.Add(path);
            RegisterResourceDictionary(dictionary);
        }

        /// <summary>
        /// Merged at once if Initialize has run, otherwise when Initialize is called.
        /// </summary>
        public void AddToMergedDictionaries(string resourceDictionaryPath)
        {
            LoadAndRegisterResourceDictionary(resourceDictionaryPath);
        }

        public DataTemplate GetDataTemplate(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            for (var index = m_Dictionaries.Count - 1; index >= 0; index--)
            {
                if (m_Dictionaries[index][key] is DataTemplate dataTemplate)
                {
                    return dataTemplate;
                }
            }

            // Falls back to the application's resources when no registered dictionary holds a
            // DataTemplate under key.
            return Application.Current?.TryFindResource(key) as DataTemplate;
        }

        private void Merge(System.Windows.ResourceDictionary dictionary)
        {
            if (m_MergedDictionaries != null && !m_MergedDictionaries.Contains(dictionary))
            {
                m_MergedDictionaries.Add(dictionary);
            }
        }
    }
}
