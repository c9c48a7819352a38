/*
 * Drives the progress dialog for one task: it mirrors the task's title, description and message
 * setting, shows the text of the newest message added to any message category, and asks the dialog
 * to close once the task ends. Closing refuses to close while the task runs. After a fault it
 * keeps the dialog open in an error state until the user closes it with CloseCommand.
 * ProgressService watches the ShowError and ShouldBeClosed notifications raised here to set the
 * taskbar state, so their names and order matter. Collection handlers attached in the constructor
 * are detached by Unhook once closing gets past the running check.
 */
namespace TelriRa.Common.Progress.Private
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using TelriRa.Common.Messages;
    using TelriRa.Common.Mvvm;
    using TelriRa.AutomationPortal.Api.Progress;
    using TelriRa.CommonSystemServices.Assertion;

    using Cinch;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// The view model for the progress dialog.
    /// </summary>
    internal class ProgressDialogViewModel : DialogViewModelBase
    {
        private readonly ProgressInformation progressInformation;
        private readonly IMessageService messageService;
        private readonly DelegateCommand<EventToCommandArgs> closingCommand;
        private readonly DelegateCommand<Window> closeCommand;

        /// <summary>
        /// The categories this instance subscribed to, including ones added later, so Unhook
        /// detaches from exactly these.
        /// </summary>
        private readonly Collection<IMessageCategory> messageCategories;
        /// <summary>
        /// Set only by OnClose, so it tells a user's close after a fault apart from the close
        /// request raised when the task ends.
        /// </summary>
        private bool shouldBeClosed;
        private string lastMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialogViewModel"/> class. 
        /// This constructor is only used to make the compiler accept databinding (that is not really used.
        /// </summary>
        public ProgressDialogViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialogViewModel"/> class.
        /// </summary>
        /// <param name="progressInformation">
        /// The progress Information.
        /// </param>
        /// <param name="messageService">
        /// Service used to publish messages.
        /// </param>
        public ProgressDialogViewModel(ProgressInformation progressInformation, IMessageService messageService)
        {
            Assert.IsNotNull(progressInformation, "progressInformation != null");
            // Passes CloseUI to Finally on the task, the path by which the dialog asks to close
            // once the task ends.
            progressInformation.Task.Finally(() => CloseUI());
            
            this.messageCategories = new Collection<IMessageCategory>();

            this.messageService = messageService;
            // Subscribing before the categories are copied lets categories added later be picked
            // up through OnCategoriesChanged.
            this.messageService.Categories.CollectionChanged += this.OnCategoriesChanged;
            this.closingCommand = new DelegateCommand<EventToCommandArgs>(this.Closing);
            this.closeCommand = new DelegateCommand<Window>(this.OnClose, this.CanClose);

            this.progressInformation = progressInformation;

            this.messageCategories.AddRange(messageService.Categories);
            foreach (var messageCategory in this.messageCategories)
            {
                // A message added to any of these categories updates LastMessage.
                messageCategory.Messages.CollectionChanged += this.OnMessagesChanged;
            }

            // The dialog starts with the progress indicator shown; Closing swaps it for the error
            // view when the task faults.
            this.ShowProgress = true;
        }

        /// <summary>
        /// Gets the title to be shown.
        /// </summary>
        public string Title
        {
            get
            {
                return this.progressInformation.Title;
            }
        }

        /// <summary>
        /// Gets a description to be shown.
        /// </summary>
        public string Description
        {
            get
            {
                return this.progressInformation.Description;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Messages should be shown.
        /// </summary>
        public bool ShowMessages
        {
            get
            {
                return this.progressInformation.ShowMessages;
            }
        }

        /// <summary>
        /// Gets or sets Value indicating that the progress indicator should be shown.
        /// </summary>
        public bool ShowProgress
        {
            get
            {
                return this.GetValue<bool>();
            }
            set
            {
                this.SetValue<bool>(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating that the error should be shown.
        /// </summary>
        public bool ShowError
        {
            get
            {
                return this.GetValue<bool>();
            }
            set
            {
                this.SetValue<bool>(value);
            }
        }

        public string LastMessage
        {
            get
            {
                return this.lastMessage;
            }
            // Kept in a plain field rather than the property cache, so every assignment raises a
            // change notification, even when the text is the same.
            set
            {
                this.lastMessage = value;
                this.FirePropertyChanged(()=> LastMessage);
            }
        }

        /// <summary>
        /// Gets the closing command.
        /// </summary>
        public ICommand ClosingCommand
        {
            get
            {
                return this.closingCommand;
            }
        }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return this.closeCommand;
            }
        }

        private void Closing(EventToCommandArgs arg)
        {
            // The bound event is the window's closing event, whose arguments are CancelEventArgs;
            // setting Cancel keeps the window open.
            var e = (CancelEventArgs)arg.EventArgs;
            // A close while the task still runs is refused, so the dialog cannot be dismissed
            // early.
            if (!this.progressInformation.Task.IsCompleted)
            {
                e.Cancel = true;
                return;
            }

            // First close after a fault: the error is posted as a message and the window stays
            // open until the user closes it through CloseCommand, which sets shouldBeClosed.
            if (this.progressInformation.Task.IsFaulted && !this.shouldBeClosed)
            {
                this.messageService.AddMessage(
                     StringResources.ProgressDialog_RaiseComplete,
                    this.progressInformation.ErrorMessage,
                    LogLevel.Error);
                e.Cancel = true;
                // ShowProgress must become false before ShowError becomes true, because
                // ProgressService reacts to the ShowError change by checking ShowProgress and only
                // then sets the taskbar to the error state.
                this.ShowProgress = false;
                this.ShowError = true;

                // CloseCommand is enabled only once the task is complete, so bound controls are
                // told to query it again.
                this.closeCommand.RaiseCanExecuteChanged();
            }
            else
            {
                // Set even on success because ProgressService clears the taskbar on ShouldBeClosed
                // only when ShowError is true; here ShowProgress is still true, so the taskbar
                // shows no error.
                this.ShowError = true;
                // No property has this name; the notification only tells ProgressService that the
                // dialog is really closing.
                this.NotifyPropertyChanged("ShouldBeClosed");
            }
            // After a fault this runs again when the user closes; removing handlers that were
            // already removed has no effect.
            this.Unhook();
        }

        /// <summary>
        /// Marks the close as the user's, so the next Closing call takes the final path instead of
        /// showing the error again.
        /// </summary>
        private void OnClose(Window window)
        {
            this.shouldBeClosed = true;
            window.Close();
        }

        private bool CanClose(Window window)
        {
            return this.progressInformation.Task.IsCompleted; 
        }

        /// <summary>
        /// With no application object the request is raised on the calling thread; otherwise it is
        /// marshalled synchronously to the dispatcher thread.
        /// </summary>
        private void CloseUI()
        {
            // ensure closing is called on UI thread.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(this.CloseUI);
                return;
            }

            this.RaiseCloseRequest(true);
        }

        private void OnMessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // ensure the update is done on UI thread.
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                // Re-posts this same call to the UI thread at background priority and returns, so
                // the code below runs only on that thread.
                dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<object, NotifyCollectionChangedEventArgs>(this.OnMessagesChanged), sender, e);
                return;
            }

            // Only additions are handled; removals, resets and other changes leave LastMessage as
            // it is.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count <= 0)
                    {
                        return;
                    }

                    // The last added item wins: if three messages arrive in one change,
                    // LastMessage shows the third one's text.
                    var message = (IMessage)e.NewItems[e.NewItems.Count - 1];
                    LastMessage = message.Text;
                    break;
            }

        }

        private void OnCategoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<object, NotifyCollectionChangedEventArgs>(this.OnCategoriesChanged), sender, e);
                return;
            }

            // Only additions are handled; a removed category stays in messageCategories and keeps
            // its handler until Unhook.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (IMessageCategory messageCategory in e.NewItems)
                {
                    this.messageCategories.Add(messageCategory);
                    messageCategory.Messages.CollectionChanged += this.OnMessagesChanged;
                }
            }
        }

        /// <summary>
        /// Clean up event handlers used.
        /// </summary>
        private void Unhook()
        {
            this.messageService.Categories.CollectionChanged -= this.OnCategoriesChanged;
            foreach (var messageCategory in this.messageCategories)
            {
                messageCategory.Messages.CollectionChanged -= this.OnMessagesChanged;
            }
        }
    }
}
