/*
 * Holds the baud rate for a connection property dialog as a string, kept in the base class value
 * store under the key "BaudRate".
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.Common.Mvvm;
using TelriRa.AutomationPortal.Workspace.Private.Models;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs
{
    internal class ConnectionPropertyDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Property for Baud rate
        /// </summary>
        public string BaudRate
        {
            get
            {
                return this.GetValue<string>(nameof(BaudRate));
            }
            set
            {
                // The setter writes under the same nameof key that the getter reads, so renaming
                // the property keeps the two in step.
                this.SetValue(value, nameof(BaudRate));
            }
        }
    }
}
