using System.Windows;

namespace TelriRa.AutomationPortal.Solutions.Private.Views
{
    using System.Windows.Controls;

    using Localization;

    using Cinch;

    /// <summary>
    /// Interaction logic for SelectSolutionSlaveTargetView.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("SelectSolutionSlaveTargetViewModel", typeof(SelectSolutionSlaveTargetView))]
    public partial class SelectSolutionSlaveTargetView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectSolutionSlaveTargetView"/> class.
        /// </summary>
        public SelectSolutionSlaveTargetView()
        {
            // This loads the XAML layout. The class attribute maps the popup name
            // SelectSolutionSlaveTargetViewModel to this window.
            this.InitializeComponent();
        }
    }
}
