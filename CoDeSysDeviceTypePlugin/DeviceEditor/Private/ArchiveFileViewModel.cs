/*
 * Wraps a CodesysArchiveFile as a project file entry for the device editor. The path is read from
 * and written to the wrapped object, and the delete callback is passed to the base class.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal class ArchiveFileViewModel : ProjectFileViewModel
    {
        private readonly CodesysArchiveFile m_File;

        #region ctors

        public ArchiveFileViewModel(CodesysArchiveFile project, Action<ProjectFileViewModel> delete)
            : base(delete)
        {
            m_File = project;
        }

        #endregion // ctor
        
        #region IProject members

        public override string FilePath
        {
            get { return m_File.Path; }
            set
            {
                // Comparing first means assigning the same path again neither writes it nor raises
                // FirePropertyChanged.
                if (m_File.Path != value)
                {
                    m_File.Path = value;
                    FirePropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// Archive entries are never related or shared: both getters return false and assignments
        /// are ignored.
        /// </summary>
        public override bool Related
        {
            get
            {
                return false;
            }
            set
            {}
        }

        public override bool Shared
        {
            get
            {
                return false;
            }
            set
            {}
        }

        public override string Type
        {
            get
            {
                // Reports the wrapped type's short class name as the entry type.
                return typeof(CodesysArchiveFile).Name;
            }
        }

        #endregion // IProject members
    }
}
