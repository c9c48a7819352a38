/*
 * Wraps a device description file record so the editor can bind to it. Path and the related flag
 * are read and written straight through to the record, and a change notification is raised only
 * when a value actually differs.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal class DevDescFileViewModel : ProjectFileViewModel
    {
        private readonly DevDescFile devDescFile;

        public DevDescFileViewModel(DevDescFile deviceDescriptionFile, System.Action<ProjectFileViewModel> removalAction)
            : base(removalAction)
        {
            devDescFile = deviceDescriptionFile;
        }

        public override string FilePath
        {
            get { return devDescFile.Path; }
            set
            {
                // Returning early on an equal value keeps bound views from hearing of a change
                // that did not happen.
                if (devDescFile.Path == value)
                    return;
                devDescFile.Path = value;
                FirePropertyChanged("FilePath");
            }
        }

        public override bool Related
        {
            get { return devDescFile.IsRelated; }
            set
            {
                if (devDescFile.IsRelated == value)
                    return;
                devDescFile.IsRelated = value;
                FirePropertyChanged("Related");
            }
        }

        public override bool Shared
        {
            // Description files are never reported as shared, and writes to this flag are ignored.
            get { return false; }
            set { }
        }

        public override string Type
        {
            get { return typeof (DevDescFile).Name; }
        }
    }
}
