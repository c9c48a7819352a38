/*
 * Adapts a CoDeSys library file record to the editor's file list, passing the path straight
 * through to the record. Library files report neither related nor shared, and writes to those
 * flags are ignored.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal class LibraryFileViewModel : ProjectFileViewModel
    {
        private readonly CodesysLibraryFile libraryFile;
        
        public LibraryFileViewModel(CodesysLibraryFile libraryFile, System.Action<ProjectFileViewModel> removalAction)
            : base(removalAction)
        {
            this.libraryFile = libraryFile;
        }

        public override string FilePath
        {
            get { return libraryFile.Path; }
            set { libraryFile.Path = value; }
        }

        public override bool Related
        {
            get { return false; }
            set { }
        }

        public override bool Shared
        {
            get { return false; }
            set { }
        }

        public override string Type
        {
            // Reports the record's class name, so rows can be told apart from description file
            // rows.
            get { return typeof (CodesysLibraryFile).Name; }
        }
    }
}
