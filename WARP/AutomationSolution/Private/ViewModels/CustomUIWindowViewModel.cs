/*
 * View model for a window holding a title and a collection of custom UI view models; Commit passes
 * the commit on to every child in turn.
 */
using TelriRa.Common.Mvvm;
using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
    public class CustomUIWindowViewModel : ViewModelBase
    {
        ObservableCollection<CustomUIViewModel> customViews;

        /// <summary>
        /// Title is kept in the base class's value store under the key "Title"; CustomUIViews below
        /// is a plain field and raises no change notification when it is replaced.
        /// </summary>
        public string Title { get { return base.GetValue<string>("Title"); } set { base.SetValue<string>(value, "Title"); } }

        public ObservableCollection<CustomUIViewModel> CustomUIViews
        {
            get { return customViews; }
            set { customViews = value; }
        }
        public CustomUIWindowViewModel()
        {
            CustomUIViews = new ObservableCollection<CustomUIViewModel>();
        }

        /// <summary>
        /// Commits the children in collection order; CustomUIViews must not be null when this runs.
        /// </summary>
        public void Commit()
        {
            foreach (var customUIModel in CustomUIViews)
            {
                customUIModel.Commit();
            }
        }
    }
}
