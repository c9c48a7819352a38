/*
 * Keeps an ordered, newest-first list of recently opened project files and mirrors it into user
 * settings under numbered keys built from UserSetting. The constructor reads those keys back at
 * start. Every add or remove rewrites all keys from the in-memory list through
 * RemoveItemsMaxExceeded. The collection is exposed directly through Recent, and a reset of it is
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.IO;
using log4net;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Localization;


namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof (IRecentProjectService))]
    internal class RecentProjectService : IRecentProjectService
    {
        /// <summary>
        /// Format for the numbered settings keys; index 0 holds the most recent project.
        /// </summary>
        private const string UserSetting = "RecentProjectItem{0}";

        private readonly IUserSettings m_UserSettings;
        private readonly ObservableCollection<IProjectMetadata> m_RecentProjects;

        [ImportingConstructor]
        public RecentProjectService(IUserSettings userSettings)
        {
            m_UserSettings = userSettings;
            m_RecentProjects = new ObservableCollection<IProjectMetadata>();
            m_RecentProjects.CollectionChanged += RecentProjectsOnCollectionChanged;

            AddExistingRecentProjects();
        }

        public IEnumerable<IProjectMetadata> Recent
        {
            get { return m_RecentProjects; }
        }

        /// <summary>
        /// Any earlier entry for the path is removed before the new one goes to the front, so a
        /// path appears at most once and re-adding it moves it to index 0.
        /// </summary>
        public void AddRecentProject(string filePath)
        {
            RemoveIfExists(filePath);
            m_RecentProjects.Insert(0, CreateProjectMetaDataFromPath(filePath));
            RemoveItemsMaxExceeded();
        }

        public void RemoveRecentProject(string filePath)
        {
            RemoveIfExists(filePath);
            RemoveItemsMaxExceeded();
        }

        private void RemoveIfExists(string filePath)
        {
            // Compares paths with exact, case-sensitive string equality and removes only the first
            // match.
            for (int n = 0; n < m_RecentProjects.Count; n++)
            {
                if (m_RecentProjects[n].FilePath == filePath)
                {
                    m_RecentProjects.RemoveAt(n);
                    return;
                }
            }
        }

        private void AddExistingRecentProjects()
        {
            // Reads keys 0, 1, 2 and so on until the first missing one. Paths whose file no longer
            // exists are skipped, but their keys remain until the next rewrite.
            for (int i = 0; ; i++)
            {
                var path = m_UserSettings.GetPropertyOrDefault(string.Format(UserSetting, i), null);
                if (path == null)
                    break;

                var existingProject = CreateProjectMetaDataFromPath(path);
                if (existingProject != null)
                    m_RecentProjects.Add(existingProject);
            }
        }

        /// <summary>
        /// Writes entry i under key i for the whole list, then deletes keys from Count upward for
        /// as long as RemoveProperty reports a removal. With 3 items and 5 stored keys, keys 0 to 2
        /// are rewritten and keys 3 and 4 are removed.
        /// </summary>
        private void RemoveItemsMaxExceeded()
        {
            int i;
            for (i = 0; i < m_RecentProjects.Count; i++)
            {
                m_UserSettings.SetProperty(string.Format(UserSetting, i), m_RecentProjects[i].FilePath);
            }

            while (m_UserSettings.RemoveProperty(string.Format(UserSetting, i)))
            {
                i++;
            }
        }

        private ProjectMetadata CreateProjectMetaDataFromPath(string path)
        {
            // Returns null when no file exists at the path; otherwise the name is the file name
            // without its extension and the date is the file's last write time.
            if (!File.Exists(path))
                return null;

            return new ProjectMetadata(
                Path.GetFileNameWithoutExtension(path),
                File.GetLastWriteTime(path),
                path);
        }

        private static void RecentProjectsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                LogManager.GetLogger(typeof (RecentProjectService)).Info(ApplicationTexts.RecentProjectItemCollectionWasCleared);
            }
        }
    }
}
