/*
 * Holds one archive file path in the base class's name-keyed value store and shows only its file
 * name as text.
 */
using System;
using System.IO;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Serializable]
    public class CodesysArchiveFile : NotifyPropertyChanged
    {
        public CodesysArchiveFile()
        {
            Path = string.Empty;
        }

        public string Path
        {
            get { return GetValue<string>("Path"); }
            set { SetValue(value, "Path"); }
        }

        public override string ToString()
        {
            // GetFileName gives null only for a null Path, so the empty default from the
            // constructor shows as blank.
            return System.IO.Path.GetFileName(Path) ?? "No file specified";
        }
    }
}
