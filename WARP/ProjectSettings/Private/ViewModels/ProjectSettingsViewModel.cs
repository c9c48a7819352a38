/*
 * Backs the project settings popup. The constructor copies page width and height from the project
 * properties service, and the setters reject sizes of zero or less. The commit command writes both
 * values back and asks the view to close with a true result. Edits stay local until commit, so
 * closing the popup without committing leaves the service unchanged.
 */
using System;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Input;
using TelriRa.Common.Mvvm;
using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.AutomationPortal.ProjectSettings.Private.ViewModels
{
    [ExportViewModel("ProjectSettingsViewModel")]
    internal class ProjectSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Matches the export attribute and the lookup key in the view's popup metadata, which pair
        /// this model with its view.
        /// </summary>
        public const string ExportName = "ProjectSettingsViewModel";
        private readonly IProjectPropertiesService _service;

        private double _pageWidth;
        private double _pageHeight;
        private ICommand _commitCommand;

        public ProjectSettingsViewModel(IProjectPropertiesService service)
        {
            this._service = service;
            // These go through the validating setters, so a stored size of zero or less makes
            // construction throw.
            PageWidth = _service.PageWidth;
            PageHeight = _service.PageHeight;
            CommitCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(CommitCommExecute);
        }

        public ICommand CommitCommand { get => _commitCommand; private set => _commitCommand = value; }

        public double PageWidth
        {
            get => _pageWidth;
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException(Resources.Strings.WidthGreaterThanZero);
                }

                _pageWidth = value;
            }
        }

        public double PageHeight
        {
            get => _pageHeight;
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException(Resources.Strings.HeightGreaterThanZero);
                }

                _pageHeight = value;
            }
        }

        private void CommitCommExecute()
        {
            _service.PageWidth = PageWidth;
            _service.PageHeight = PageHeight;
            RaiseCloseRequest(true);
        }
    }
}
