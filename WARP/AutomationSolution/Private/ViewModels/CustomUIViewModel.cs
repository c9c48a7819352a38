/*
 * Holds one solution part's settings page: a header, the content loaded from the part's XAML file,
 * and a dictionary of the part's property values for the page to bind to. SetSolutionPart must run
 * before Commit. Commit copies the dictionary values back into that same part's properties,
 * matching them by name.
 */
using System.IO;
using System.Windows;
using System.Windows.Markup;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.AutomationSolution.Script;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
    public class CustomUIViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until SetSolutionPart is called, and Commit reads it.
        /// </summary>
        private ISolutionPart _solutionPart = default;
        private string _header;
        private DependencyObject _content;
        private DynamicPropertiesDictionary _solutionProperties;

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                _header = value;
            }
        }

        public DependencyObject Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public DynamicPropertiesDictionary SolutionProperties
        {
            get { return _solutionProperties; }
            private set { _solutionProperties = value; }
        }

        public CustomUIViewModel()
        {
            SolutionProperties = new DynamicPropertiesDictionary();
        }

        public void SetSolutionPart(ISolutionPart solutionPart)
        {
            _solutionPart = solutionPart;
            // Falls back to the Id when DisplayName is null or empty, so the page always gets a
            // header.
            if (!string.IsNullOrEmpty(solutionPart.DisplayName))
            {
                Header = solutionPart.DisplayName;
            }
            else
            {
                Header = solutionPart.Id;
            }
            // The file's AbsoluteUri is used as the reader's path and the XAML is parsed from the
            // underlying stream. A root element that is not a DependencyObject leaves Content
            // null.
            using (var stream = new StreamReader(solutionPart.SettingsUI.UiFile.AbsoluteUri))
            {
                Content = XamlReader.Load(stream.BaseStream) as DependencyObject;
            }
            foreach (var item in solutionPart.Properties)
            {
                // We've to set this individually because we have a PropertyChanged event that
                // should only trigger when the data actually changes.
                this.SolutionProperties[item.Name] = item.Value;
            }
        }

        public void Commit()
        {
            foreach (var item in _solutionPart.Properties)
            {
                // The cast to string throws if a non-string value was put into the dictionary
                // under a property's name.
                item.Value = (string)this.SolutionProperties[item.Name];
            }
        }
    }
}
