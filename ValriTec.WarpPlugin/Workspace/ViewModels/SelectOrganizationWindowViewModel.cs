using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.ViewModels
{
    /// <summary>
    /// Used by more generalized screens where this is not possible to use.
    /// If this is used it should be to have a non-general object that should be converted to this object with the corresponding fields being set.
    /// </summary>
    public sealed class OrganizationItemViewModel
    {
        public System.Guid Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// View model for select organization window.
    /// </summary>
    public class SelectOrganizationWindowViewModel : NotifyPropertyChanged
    {
        private readonly ObservableCollection<OrganizationDto> _organizations;

        private OrganizationDto _selectedItem;

        /// <summary>
        /// Assigned by the caller and null until then.
        /// </summary>
        private ICommand _okCommand;

        public SelectOrganizationWindowViewModel(IEnumerable<OrganizationDto> organizations)
        {
            // The sequence is copied, so later changes to the source do not appear here. A null
            // argument makes the ObservableCollection constructor throw.
            _organizations = new ObservableCollection<OrganizationDto>(organizations);
        }        

        public ObservableCollection<OrganizationDto> Organizations
        {
            get { return _organizations; }
        }

        public OrganizationDto SelectedItem
        {
            get { return _selectedItem; }
            // No PropertyChanged is raised here, neither for SelectedItem nor for OkEnabled, which
            // depends on it.
            set { _selectedItem = value; }
        }
        
        /// <summary>
        /// Callback which is called when user clicks on Ok-button
        /// </summary>
        public ICommand OkCommand
        {
            get { return _okCommand; }
            set { _okCommand = value; }
        }

        /// <summary>
        /// Determines whether Ok-button is enabled or not.
        /// </summary>
        public bool OkEnabled
        {
            // This is derived from the selection only. For example, an empty organization list
            // with nothing selected gives false.
            get { return SelectedItem != null; }
        }
    }
}
