/*
 * Describes a library file by name, path, version and company. Each value is read and written
 * through the base class's store under a string key equal to its property name, and no defaults
 * are set here.
 */
using System;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Serializable]
    public class CodesysLibraryFile : NotifyPropertyChanged
    {
        public string Name
        {
            get { return GetValue<string>("Name"); }
            set { SetValue(value, "Name"); }
        }

        public string Path
        {
            get { return GetValue<string>("Path"); }
            set { SetValue(value, "Path"); }
        }

        public string Version
        {
            get { return GetValue<string>("Version"); }
            set { SetValue(value, "Version"); }
        }

        public string Company
        {
            get { return GetValue<string>("Company"); }
            set { SetValue(value, "Company"); }
        }
    }
}
