using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Common.Mvvm;
using TelriRa.Common.Project;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using MEFedMVVM.ViewModelLocator;
using TelriRa.AutomationPortal.Api.Repository;

namespace TelriRa.AutomationPortal.ExternalToolsSettings.ViewModels
{
    /// <summary>
    /// The view-model for the External Tools Settings Window.
    /// </summary>
    [ExportViewModel("ExternalToolsSettingsViewModel")]
    [Export]
    internal class ExternalToolsSettingsViewModel : ActiveAwareViewModelBase
    {
        private readonly IEnumerable<IExternalToolSettingsProvider> externalToolSettings;
        
        private string version;
        public const string ExportName = "ExternalToolsSettingsViewModel";
        private readonly ICommand commitCommand;



        /// <summary>
        /// Providers are collected from every export of IExternalToolSettingsProvider and shown in
        /// ascending Order.
        /// </summary>
        [ImportingConstructor]
        public ExternalToolsSettingsViewModel([ImportMany] IEnumerable<IExternalToolSettingsProvider> externalToolSettings)
        {
            // Sort external tools settings.
            this.externalToolSettings = externalToolSettings.OrderBy(p => p.Order);
            
            // Version starts empty, and nothing in this class changes it.
            this.version = string.Empty;
            this.commitCommand = new DelegateCommand<Window>(this.Commit);
        }

        public string Version
        {
            get { return this.version; }
        }
        
        public IEnumerable<IExternalToolSettingsProvider> ExternalToolSettings
        {
            get { return this.externalToolSettings; }
        }


        public ICommand CommitCommand
        {
            get { return this.commitCommand; }
        }

        /// <summary>
        /// The window arrives as the command parameter and must not be null, because it is closed
        /// after committing.
        /// </summary>
        private void Commit(Window window)
        {
            // Because client settings providers have to able to set the data context, an external tool
            // settings provider cannot be bound properly from XAML, using IsActive, and its Commit
            // method has to be called explicitly. That wouldn't be necessary if external tool settings
            // providers were either required to use external tools setting view models that implemented
            // ICommittable or if we were able to use the IsActive binding from XAML.
            foreach (var s in this.externalToolSettings
                                  .Where(s => s.View != null))
            {
                // Providers whose view's data context is not ICommittable are skipped silently, so
                // their edits are not committed.
                var committable = s.View.DataContext as ICommittable;
                if (committable != null)
                    committable.Commit();
            }
            
            window.Close();
        }
    }
}
