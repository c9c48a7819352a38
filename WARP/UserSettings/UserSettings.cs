/*
 * Keeps user settings as child elements of one XML root, in a file under the application data
 * folder that is loaded once at construction. Each change rewrites the whole file at once through
 * the UI dispatcher. Reads come from the in-memory document, so they show every change made so
 * far.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using TelriRa.Brand;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.UserSettings
{
    [Export(typeof(IUserSettings))]
    internal class UserSettings : IUserSettings
    {
        private const string FileName = "UserSettings.xml";
        private readonly IDirectoryService _directoryService;
        private readonly IFileService _fileService;
        private XDocument _document;
        private XElement _root;
        private bool _isSaving;
        private string _filePath;

        [ImportingConstructor]
        public UserSettings(IDirectoryService directoryService, IFileService fileService)
        {
            _directoryService = directoryService;
            _fileService = fileService;
            Init();
        }

        public string FilePath
        {
            get => _filePath;
            set => _filePath = value;
        }

        /// <summary>
        /// Updates the first child with this name or appends a new one, then saves. The name must
        /// be a valid XML element name.
        /// </summary>
        public void SetProperty(string propertyName, string value)
        {
            var element = _root.Element(propertyName);

            if (element == null)
            {
                element = new XElement(propertyName);
                _root.Add(element);
            }

            element.Value = value;
            Save();
        }

        public bool RemoveProperty(string propertyName)
        {
            var element = _root.Element(propertyName);

            if (element == null)
            {
                return false;
            }

            element.Remove();
            Save();

            return true;
        }

        public string GetProperty(string propertyName)
        {
            return GetPropertyOrDefault(propertyName, null);
        }

        /// <summary>
        /// Returns the default only when no child has this name; an element that exists but is
        /// empty yields an empty string.
        /// </summary>
        public string GetPropertyOrDefault(string propertyName, string defaultValue)
        {
            var firstOrDefault = _root.Element(propertyName);
            return firstOrDefault != null ? firstOrDefault.Value : defaultValue;
        }

        protected void Save()
        {
            // Skips the call while an earlier save is still pending. Invoke blocks until
            // SaveInternal runs, and SaveInternal clears the flag before writing.
            if (_isSaving)
            {
                return;
            }

            _isSaving = true;

            System.Windows.Application.Current.Dispatcher.Invoke(SaveInternal);
        }

        private void Init()
        {
            var applicationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                 ApplicationBrandTexts.ProductName);
            _directoryService.Create(applicationFolder);
            FilePath = Path.Combine(applicationFolder, FileName);

            // A missing file starts an empty document. An unreadable one is also replaced, and its
            // file is deleted, so the next save writes a fresh file.
            try
            {
                _document = _fileService.GetXDocument(FilePath);
            }
            catch (FileNotFoundException)
            {
                _document = new XDocument();
            }
            catch (XmlException)
            {
                _document = new XDocument();

                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }

            // Documents built by either fallback have no root, so one is added here before _root
            // is taken.
            if (_document.Root == null)
            {
                _document.Add(new XElement("UserSettings"));
            }

            _root = _document.Root;
        }

        private void SaveInternal()
        {
            _isSaving = false;
            _document.Save(FilePath);
        }
    }
}
