/*
 * Shows a modal progress dialog for a task that is still running and reports the matching taskbar
 * state through the ProgressChanged event. ShowProgress sets the indeterminate state, builds a
 * dialog view model, listens to its property changes and shows the dialog. The view model's
 * ShowError and ShouldBeClosed notifications then move the taskbar to the error state or clear it.
 * A faulted task is logged whether or not a dialog was shown.
 */
namespace TelriRa.Common.Progress.Private
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Shell;

    using TelriRa.AutomationPortal.Api.Progress;
    using TelriRa.CommonSystemServices.Assertion;

    using Cinch;

    using Microsoft.Practices.Prism.Logging;

    /// <summary>
    /// Implementation of the <see cref="IProgressService"/>.
    /// </summary>
    [Export(typeof(IProgressService))]
    internal class ProgressService : IProgressService
    {
        private readonly IUIVisualizerService uiVisualizerService;
        private readonly IProgressDialogViewModelProvider progressDialogViewModelProvider;
        private readonly ILoggerFacade loggerFacade;
        /// <summary>
        /// Delegates are immutable, so every add or remove builds a new handler list that replaces
        /// this field as a whole.
        /// </summary>
        private EventHandler<TaskbarProgressEventArgs> progressChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressService"/> class.
        /// </summary>
        /// <param name="uiVisualizerService">
        /// The Cinch UI Visualizer service.
        /// </param>
        /// <param name="progressDialogViewModelProvider">
        /// Service used to create progress dialog view models.
        /// </param>
        /// <param name="loggerFacade">
        /// The logger facade.
        /// </param>
        [ImportingConstructor]
        public ProgressService(IUIVisualizerService uiVisualizerService, IProgressDialogViewModelProvider progressDialogViewModelProvider, ILoggerFacade loggerFacade)
        {
            this.uiVisualizerService = uiVisualizerService;
            this.progressDialogViewModelProvider = progressDialogViewModelProvider;
            this.loggerFacade = loggerFacade;
        }

        /// <summary>
        /// Raised when the current progress value is changed.
        /// </summary>
        public event EventHandler<TaskbarProgressEventArgs> ProgressChanged
        {
            add
            {
                EventHandler<TaskbarProgressEventArgs> newHandler;
                EventHandler<TaskbarProgressEventArgs> previousHandler;
                EventHandler<TaskbarProgressEventArgs> currentHandler = this.progressChanged;
                do
                {
                    previousHandler = currentHandler;
                    newHandler = previousHandler;
                    newHandler += value;
                    // CompareExchange stores the new list only if the field still holds the
                    // delegate read earlier, and returns what it found; if another thread changed
                    // it meanwhile, the loop retries from that newer value.
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.progressChanged, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }

            remove
            {
                EventHandler<TaskbarProgressEventArgs> newHandler;
                EventHandler<TaskbarProgressEventArgs> previousHandler;
                EventHandler<TaskbarProgressEventArgs> currentHandler = this.progressChanged;
                do
                {
                    previousHandler = currentHandler;
                    newHandler = previousHandler;
                    // Same retry loop for removal; removing a handler that was never added leaves
                    // the list unchanged.
                    newHandler -= value;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.progressChanged, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }
        }

        /// <summary>
        /// Displays the progress indicator.
        /// </summary>
        /// <param name="progressInformation">
        /// The progress report.
        /// </param>
        public void ShowProgress(ProgressInformation progressInformation)
        {
            Assert.IsNotNull(progressInformation, "progressInformation");

            // A task that has already finished gets no dialog and no taskbar change.
            if (!progressInformation.Task.IsCompleted)
            {
                this.OnProgressChanged(TaskbarItemProgressState.Indeterminate);

                var viewModel = this.progressDialogViewModelProvider.Provide(progressInformation);
                // Subscribed before the dialog is shown; the handler removes itself on the final
                // close.
                viewModel.PropertyChanged += this.ViewModelPropertyChanged;

                this.uiVisualizerService.ShowDialog(StringResources.ProgressDialog_Title, viewModel);
            }

            // Checked after the dialog call, so a task that faulted during the dialog or before
            // this call is logged either way.
            if (progressInformation.Task.IsFaulted)
            {
                this.loggerFacade.Error(
                    "Progress dialog ended with errors: " + progressInformation.ErrorMessage, 
                    progressInformation.Task.Exception, 
                    "Progress", 
                    "ProgressService");
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = (ProgressDialogViewModel)sender;

            // Final close after success or after the user dismisses the error; ShowError is true
            // on both paths because Closing sets it before raising ShouldBeClosed.
            if (e.PropertyName == "ShouldBeClosed" && viewModel.ShowError)
            {
                viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                this.OnProgressChanged(TaskbarItemProgressState.None);
            }
            else if (e.PropertyName == "ShowError")
            { 
                // After a fault, Closing turns ShowProgress off before turning ShowError on, so
                // this sets a full error bar (progress 1); on success ShowProgress is still true
                // and nothing happens.
                if (!viewModel.ShowProgress)
                {
                    this.OnProgressChanged(TaskbarItemProgressState.Error, 1);
                }
            }
        }

        private void OnProgressChanged(TaskbarItemProgressState state, double progress = 0)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = this.progressChanged;
            if (handler != null)
            {
                handler(this, new TaskbarProgressEventArgs { 
                    Progress = progress, 
                    State = state 
                });
            }
        }
    }
}
