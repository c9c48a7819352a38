/*
 * Base class for the editor's file rows. Subclasses map path and flags onto their own records,
 * while this class owns the delete command, which hands the row to a removal action supplied by
 * the caller.
 */
using System;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal abstract class ProjectFileViewModel : NotifyPropertyChanged, IProjectFile
    {
        private readonly Action<ProjectFileViewModel> removalAction;

        private readonly CodesysArchiveFile fileInformation;
        
        protected ProjectFileViewModel(Action<ProjectFileViewModel> removalAction)
        {
            this.removalAction = removalAction;
            DeleteCommand = new DelegateCommand(Delete);
            
        }

        public ICommand DeleteCommand { get; private set; }

        public abstract string FilePath { get; set; }
        public abstract bool Related { get; set; }
        public abstract bool Shared { get; set; }
        public abstract string Type { get; }

        private void Delete()
        {
            // The row passes itself, so the owner can locate it and drop it.
            removalAction(this);
        }

    }
}
