/*
 * Holds the read-only name, last-change time and file path of a project, and at construction loads
 * a thumbnail image stored beside the project file. GetThumbPath derives the thumbnail location
 * from the project path, and LoadThumbnailSource uses that location, raising a change notification
 * through the ThumbnailSource setter.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    internal class ProjectMetadata : NotifyPropertyChanged, IProjectMetadata
    {
        private readonly string m_Name;
        private readonly DateTime m_LastChange;
        private readonly string m_FilePath;
        private const string ThumbPrefix = "Thumb";
        private ImageSource m_ThumbnailSource;

        public ProjectMetadata(string name, DateTime lastChange, string filePath)
        {
            m_Name = name;
            m_LastChange = lastChange;
            m_FilePath = filePath;

            LoadThumbnailSource();
        }

        /// <summary>
        /// Leaves ThumbnailSource null when the path is empty or no thumbnail file exists. The
        /// reset at the start notifies listeners even in those cases.
        /// </summary>
        private void LoadThumbnailSource()
        {
            ThumbnailSource = null;
            var thumbPath = GetThumbPath(m_FilePath);
            if (string.IsNullOrEmpty(thumbPath))
                return;

            if (!File.Exists(thumbPath))
                return;

            var thumb = new BitmapImage();
            thumb.BeginInit();
            thumb.UriSource = new Uri(thumbPath);
            // OnLoad reads the whole image into memory during EndInit, so the file is not held
            // open afterwards.
            thumb.CacheOption = BitmapCacheOption.OnLoad;
            thumb.EndInit();
            ThumbnailSource = thumb;

        }

        public string Name
        {
            get { return m_Name; }
        }

        public DateTime LastChange
        {
            get { return m_LastChange; }
        }

        public string FilePath
        {
            get { return m_FilePath; }
        }

        public ImageSource ThumbnailSource
        {
            get { return m_ThumbnailSource; }
            private set
            {
                m_ThumbnailSource = value;
                // Raising the notification is what lets bound views pick up the reset to null and
                // the newly loaded image.
                FirePropertyChanged<ImageSource>(() => ThumbnailSource);
            }
        }

        /// <summary>
        /// Appends ThumbPrefix to the file name and replaces the extension with the image suffix.
        /// For example, a project at dir\Plant.x maps to dir\PlantThumb, with its extension taken
        /// from WorkspaceConstants.ImageFileSuffix. A null or empty path returns an empty string.
        /// </summary>
        public static string GetThumbPath(string projectPath)
        {
            if (string.IsNullOrEmpty(projectPath))
                return string.Empty;
            string thumbPath = Path.ChangeExtension(
                Path.Combine(
                    Path.GetDirectoryName(projectPath),
                    string.Format("{0}{1}", Path.GetFileNameWithoutExtension(projectPath), ThumbPrefix)),
                WorkspaceConstants.ImageFileSuffix);
            return thumbPath;
        }
    }
}
