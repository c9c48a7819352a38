using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TelriRa.Common.Messages;
using TelriRa.Common.Mvvm;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Messages.Private.ViewModels
{
    /// <summary>
    /// This is the view model for the Messages tool window
    /// </summary>
    [ExportViewModel(ExportName)]
    internal class MessagesViewModel : ViewModelBase
    {
        /// <summary>
        /// The name of the view model export
        /// </summary>
        public const string ExportName = "MessagesViewModel";

        private readonly ICollectionView allMessages;
        private readonly ObservableCollection<IMessage> messages;
        private readonly ObservableCollection<IMessageCategory> messageCategories;
        private readonly IMessageService messageService;

        /// <summary>
        /// This is taken when the view model is created, so "Since epoch" shows only messages from
        /// then on.
        /// </summary>
        private readonly DateTime epoch = DateTime.UtcNow;

        public Dictionary<string, Func<DateTime>> FilterTimePeriods => filterTimePeriods;

        private readonly Dictionary<string, Func<DateTime>> filterTimePeriods;

        private IMessage selectedItem;
        private Func<DateTime> selectedFilterTimePeriod;
        private DateTime filterTimeStamp = DateTime.MinValue;
        private bool showInformations;
        private bool showWarnings;
        private bool showErrors;
        private bool ignoreFilterChanges;

        private int informationCount;
        private int warningCount;
        private int errorCount;

        /// <summary>
        /// Defines what informational messages should be displayed
        /// </summary>
        public bool ShowInformations
        {
            get => showInformations;
            set
            {
                showInformations = value;
                RefreshView();
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// Defines what warning messages should be displayed
        /// </summary>
        public bool ShowWarnings
        {
            get => showWarnings;
            set
            {
                showWarnings = value;
                FirePropertyChanged();
                RefreshView();
            }
        }

        /// <summary>
        /// Defines what error messages should be displayed
        /// </summary>
        public bool ShowErrors
        {
            get => showErrors;
            set
            {
                showErrors = value;
                FirePropertyChanged();
                RefreshView();
            }
        }

        public int InformationCount
        {
            get => informationCount;
            private set
            {
                informationCount = value;
                FirePropertyChanged(() => InformationLabel);
            }
        }

        public int WarningCount
        {
            get => warningCount;
            private set
            {
                warningCount = value;
                FirePropertyChanged(() => WarningLabel);
                FirePropertyChanged(() => AnyWarnings);
            }
        }

        public int ErrorCount
        {
            get => errorCount;
            private set
            {
                errorCount = value;
                FirePropertyChanged(() => ErrorLabel);
                FirePropertyChanged(() => AnyErrors);
            }
        }

        /// <summary>
        /// Gives 2 when there are warnings and 0 otherwise
        /// </summary>
        public int AnyWarnings => WarningCount > 0 ? 2 : 0;

        /// <summary>
        /// Gives 2 when there are errors and 0 otherwise
        /// </summary>
        public int AnyErrors => ErrorCount > 0 ? 2 : 0;

        /// <summary>
        /// Defines which messages are filtered by their time stamp
        /// </summary>
        public Func<DateTime> SelectedFilterTimePeriod
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                selectedFilterTimePeriod = value;
                filterTimeStamp = value();

                // "Always" (MinValue) reloads everything from the file instead of just
                // re-filtering.
                if (!ignoreFilterChanges)
                {
                    if (filterTimeStamp == DateTime.MinValue)
                    {
                        messageService.LoadMessages();
                    }
                    else
                    {
                        RefreshView();
                    }
                }
                else
                {
                    // With ignoreFilterChanges set, only the view is re-filtered and the file is
                    // never reloaded.
                    RefreshView();
                }
            }
        }
        
        /// <summary>
        /// The view that contains all messages
        /// </summary>
        public ICollectionView AllMessages => allMessages;

        /// <summary>
        /// Gets the value of the selected item
        /// </summary>
        public IMessage SelectedItem => this.selectedItem;

        /// <summary>
        /// The command that, when it's executed, will toggle what informational messages should be displayed
        /// </summary>
        public System.Windows.Input.ICommand ToggleShowInformationsCommand => toggleShowInformationsCommand;
        private readonly System.Windows.Input.ICommand toggleShowInformationsCommand;

        /// <summary>
        /// The command that, when it's executed, will toggle what warning messages should be displayed
        /// </summary>
        public System.Windows.Input.ICommand ToggleShowWarningsCommand => toggleShowWarningsCommand;
        private readonly System.Windows.Input.ICommand toggleShowWarningsCommand;

        /// <summary>
        /// The command that, when it's executed, will toggle what error messages should be displayed
        /// </summary>
        public System.Windows.Input.ICommand ToggleShowErrorsCommand => toggleShowErrorsCommand;
        private readonly System.Windows.Input.ICommand toggleShowErrorsCommand;

        /// <summary>
        /// Gets the label that should be displayed on the ShowInformations button
        /// </summary>
        public string InformationLabel => $"Show {InformationCount} information{(InformationCount == 1 ? string.Empty : "s")}";

        /// <summary>
        /// Gets the label that should be displayed on the ShowWarning button
        /// </summary>
        public string WarningLabel => $"Show {WarningCount} warning{(WarningCount == 1 ? string.Empty : "s")}";

        /// <summary>
        /// Gets the label that should be displayed on the ShowErrors button
        /// </summary>
        public string ErrorLabel => $"Show {ErrorCount} error{(ErrorCount == 1 ? string.Empty : "s")}";

        /// <summary>
        /// Creates a <see cref="MessagesViewModel"/>
        /// </summary>
        /// <param name="messageService">The service to subscribe to</param>
        [ImportingConstructor]
        public MessagesViewModel(IMessageService messageService)
        {
            // Create the collections that will be used to access and display messages
            messages = new ObservableCollection<IMessage>();
            messageCategories = new ObservableCollection<IMessageCategory>();
            // allMessages is a view over messages, so filtering never removes anything from the
            // underlying collection.
            allMessages = (CollectionView)CollectionViewSource.GetDefaultView(messages);
            allMessages.Filter = MessageFilter;

            // Get a hold of the message service
            this.messageService = messageService;
            showInformations = showWarnings = showErrors = true;

            // Each period is a function evaluated at selection time, so "Current run" reads
            // LastGenerateTime as it is when chosen.
            filterTimePeriods = new Dictionary<string, Func<DateTime>>
            {
                {"Always", () => DateTime.MinValue },
                {"Current run", () => this.messageService.LastGenerateTime },
                {"Since epoch", () => epoch },
            };

            // Populate the collection of MessageCategories, which will give us access to the collections of messages that we want to display
            if (messageService.Categories is INotifyCollectionChanged categoryChanges)
            {
                // New categories are picked up through this event. Existing ones are mirrored
                // below so their message events can be detached on Remove or Reset.
                categoryChanges.CollectionChanged += messageCategories_CollectionChanged;
            }
            foreach (var cat in messageService.Categories)
            {
                cat.Messages.CollectionChanged += messages_CollectionChanged;
                messageCategories.Add(cat);
            }

            // Add the sorted messages to the total collection of messages
            AddSortedMessages();

            // Set the timestamp for which filter is selected
            filterTimeStamp = messageService.LastGenerateTime;

            // Set up the commands
            toggleShowInformationsCommand = new DelegateCommand(() => ShowInformations = !ShowInformations);
            toggleShowWarningsCommand = new DelegateCommand(() => ShowWarnings = !ShowWarnings);
            toggleShowErrorsCommand = new DelegateCommand(() => ShowErrors = !ShowErrors);

            messageService.MessagesReloaded += (s, e) => 
            {
                // Until a period is chosen, a reload keeps filtering on the current run.
                filterTimeStamp = selectedFilterTimePeriod?.Invoke() ?? messageService.LastGenerateTime;
                RefreshView();
            };
        }

        /// <summary>
        /// Adds the messages of all categories to the collection of messages, sorted by their time stamp
        /// </summary>
        private void AddSortedMessages()
        {
            // Categories are merged into one list in time order, e.g. General at 10:02 and Build
            // at 10:01 show Build first.
            foreach (var msg in messageCategories.SelectMany(cat => cat.Messages).OrderBy(msg => msg.TimeStamp))
            {
                messages.Add(msg);
            }
        }

        /// <summary>
        /// Clears the collection of messages, as well as the counters
        /// </summary>
        private void ClearMessages()
        {
            messageService.ClearMessages();
            messages.Clear();
            RefreshView();
        }

        /// <summary>
        /// A filter callback for the view, filtering on time stamps and severity
        /// </summary>
        /// <param name="obj">The message object</param>
        /// <returns>Whether the message should be displayed or not</returns>
        private bool MessageFilter(object obj)
        {
            var msg = (IMessage)obj;
            // The counters below count every message inside the time window, including those whose
            // level is hidden, so the button labels show totals.
            var withinTimeStampFilter = msg.TimeStamp >= filterTimeStamp;
            if (!withinTimeStampFilter)
            {
                return false;
            }
            switch (msg.LogLevel)
            {
                // Unknown levels are counted and shown as information.
                default:
                case LogLevel.Information:
                    InformationCount++;
                    return ShowInformations;
                case LogLevel.Warning:
                    WarningCount++;
                    return ShowWarnings;
                case LogLevel.Error:
                case LogLevel.Critical:
                // Critical and UserError count and display as errors.
                case LogLevel.UserError:
                    ErrorCount++;
                    return ShowErrors;
            }
        }

        /// <summary>
        /// A callback for when the collection of message categories is updated
        /// </summary>
        /// <param name="sender">The collection of messages that was updated</param>
        /// <param name="e">Details of the changes</param>
        private void messageCategories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add the messages of the categories to the collection of all messages as well
                    foreach (IMessageCategory category in e.NewItems)
                    {
                        foreach (var message in category.Messages)
                        {
                            messages.Add(message);
                        }
                        // Attach to the category's underlying message collections so that categories added after initialization can also bubble messages
                        category.Messages.CollectionChanged += messages_CollectionChanged;
                        messageCategories.Add(category);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IMessageCategory category in e.OldItems)
                    {
                        foreach (var message in category.Messages)
                        {
                            messages.Remove(message);
                        }
                        category.Messages.CollectionChanged -= messages_CollectionChanged;
                        messageCategories.Remove(category);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (var category in messageCategories)
                    {
                        category.Messages.CollectionChanged -= messages_CollectionChanged;
                    }
                    messageCategories.Clear();
                    break;
            }
        }

        /// <summary>
        /// A callback for when the messages of a category are updated
        /// </summary>
        /// <param name="b">The collection of messages that was updated</param>
        /// <param name="e">Details of the changes</param>
        private void messages_CollectionChanged(object b, NotifyCollectionChangedEventArgs e)
        {
            // Categories may change on worker threads. Handling is queued to the UI thread because
            // messages backs a WPF view.
            if( !Application.Current.CheckAccess())
            {
                // BeginInvoke does not wait, so handling runs later and the category may already
                // hold further changes by then.
                Application.Current.Dispatcher.BeginInvoke(new Action<object, NotifyCollectionChangedEventArgs>(messages_CollectionChanged), b, e);
                return;
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add the messages of the categories to the collection of all messages as well
                    foreach (IMessage message in e.NewItems)
                    {
                        messages.Add(message);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IMessage message in e.OldItems)
                    {
                        messages.Remove(message);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Only the cleared category's messages go; its new ones may be in it already, their Add still queued
                    foreach (var message in messages.Except(messageCategories.SelectMany(cat => cat.Messages)).ToList())
                    {
                        messages.Remove(message);
                    }
                    RefreshView();
                    break;
            }
        }

        private void RefreshView()
        {
            // MessageFilter increments the counters once per message in the window on each
            // refresh. Without zeroing, three warnings would read 6 after a second refresh.
            InformationCount = 0;
            WarningCount = 0;
            ErrorCount = 0;
            allMessages.Refresh();
        }
    }
}
