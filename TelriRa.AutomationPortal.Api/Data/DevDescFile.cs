/*
 * Holds a file path and an IsRelated flag as change-notifying properties, read and written through
 * the base class's GetValue and SetValue under the keys "Path" and "IsRelated". Its string form is
 * only the file-name part of the path.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;
using System;
using System.IO;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Serializable]
    public class DevDescFile : NotifyPropertyChanged
    {
        #region Construct

        public DevDescFile()
        {
            // Path starts as empty rather than null, so ToString returns an empty name.
            Path = string.Empty;
        }

        #endregion Construct

        #region Public Properties

        public string Path
        {
            get { return GetValue<string>("Path"); }
            set { SetValue(value, "Path"); }
        }

        public bool IsRelated
        {
            get { return GetValue<bool>("IsRelated"); }
            set { SetValue(value, "IsRelated"); }
        }

        #endregion Public Properties

        public override string ToString()
        {
            // For "C:\a\b.xml" this yields "b.xml"; GetFileName returns null only for a null path,
            // which the check below turns into an empty string.
            var fileName = System.IO.Path.GetFileName(Path);
            if (fileName == null)
                fileName = string.Empty;

            return fileName;
        }
    }
}
