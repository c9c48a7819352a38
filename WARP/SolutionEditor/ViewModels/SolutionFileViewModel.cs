/*
 * Exposes a SolutionFile's RelativeUri and Shared flag as change-notifying properties. Each setter
 * writes straight through to the wrapped model and raises PropertyChanged only when the value
 * actually differs. The model itself is available through Model, which is hidden from browsing.
 * ToString shows the relative URI.
 */
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    internal class SolutionFileViewModel : NotifyPropertyChanged
    {
        private readonly SolutionFile solutionFile;

        public SolutionFileViewModel(SolutionFile model)
        {
            this.solutionFile = model;
        }

        public string RelativeUri
        {
            get { return this.solutionFile.RelativeUri; }
            set
            {
                // Without this guard, a binding that writes back the same value would still raise
                // a change notification.
                if (this.solutionFile.RelativeUri == value) return;

                this.solutionFile.RelativeUri = value;
                this.FirePropertyChanged("RelativeUri");
            }
        }

        public bool Shared
        {
            get { return this.solutionFile.Shared; }
            set
            {
                if (this.solutionFile.Shared == value) return;

                this.solutionFile.Shared = value;
                this.FirePropertyChanged("Shared");
            }
        }

        [Browsable(false)]
        public SolutionFile Model
        {
            get { return this.solutionFile; }
        }

        public override string ToString()
        {
            // Returns null when the model's RelativeUri is null.
            return this.RelativeUri;
        }
    }
}
