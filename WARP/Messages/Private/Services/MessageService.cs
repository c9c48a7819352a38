/*
 * Records application messages by category, sending each to log4net, to a per-project messages
 * file when a project is open, and to an in-memory category that views bind to. Categories are
 * created on the UI thread and held both in a name-keyed dictionary and in a bound observable
 * collection. LoadMessages reads the file back into the categories when the project-open state
 * changes, then raises MessagesReloaded.
 */
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Main;
using TelriRa.Common.Messages;
using Cinch;
using log4net;
using MEFedMVVM.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.Messages.Private.Services
{
    [Export(typeof(IMessageService))]
    internal class MessageService : IMessageService
    {
        public event EventHandler LastGenerateTimeChanged;

        public event EventHandler MessagesReloaded;

        private readonly IDockSiteService dockSiteService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly ILoggerFacade log4Net;

        /// <summary>
        /// Name lookup for the same category objects that Categories exposes to the UI;
        /// GetOrCreateMessageCategory adds each new one to both.
        /// </summary>
        private readonly Dictionary<string, IMessageCategory> messageCategories;
        private readonly object collectionLock;
        private readonly object writerLock;
        private DateTime lastGenerateTime;
        private ObservableCollection<IMessageCategory> categories;

        [ImportingConstructor]
        public MessageService(IDockSiteService dockSiteService, IMessageBoxService messageBoxService, IProjectPropertiesService projectPropertiesService, ILoggerFacade log4Net)
        {
            this.collectionLock = new object();
            this.writerLock = new object();
            this.lastGenerateTime = DateTime.MinValue;

            this.dockSiteService = dockSiteService;

            this.messageBoxService = messageBoxService;
            this.projectPropertiesService = projectPropertiesService;
            this.log4Net = log4Net;

            this.messageCategories = new Dictionary<string, IMessageCategory>();
            this.Categories = new ObservableCollection<IMessageCategory>();

            // Registers collectionLock as the lock WPF uses when the bound Categories collection
            // changes from another thread.
            BindingOperations.EnableCollectionSynchronization(this.Categories, this.collectionLock);

            // Hooks the private LoadMessages overload to changes of IsProjectOpen, so opening a
            // project brings back its saved messages.
            this.projectPropertiesService.OnChanged(s => s.IsProjectOpen).Do(this.LoadMessages);
        }

        public ObservableCollection<IMessageCategory> Categories
        {
            get
            {
                return this.categories;
            }
            private set
            {
                this.categories = value;
            }
        }

        public string MessagesFilePath
        {
            get
            {
                return Path.Combine(this.projectPropertiesService.ProjectPath, Constant.MessagesFileName);
            }
        }

        public DateTime LastGenerateTime
        {
            get
            {
                return this.lastGenerateTime;
            }
            set
            {
                this.lastGenerateTime = value;
                // Raised on every assignment, even when the value is unchanged.
                this.LastGenerateTimeChanged.Fire(this, EventArgs.Empty);
            }
        }

        public void AddMessage(string text, LogLevel logLevel)
        {
            this.AddMessage(MessageCategoryNames.General, text, logLevel);
        }

        public void AddMessage(string category, string text, LogLevel logLevel)
        {
            // Logged before any project check, so messages reach log4net even with no project
            // open.
            this.log4Net.Debug(string.Format("[{0}] [{1}] {2}", logLevel, category, text), "log", "normal");

            DateTime timeStamp = DateTime.Now;

            if (this.projectPropertiesService.IsProjectOpen && !string.IsNullOrEmpty(this.projectPropertiesService.ProjectPath))
            {
                // Writes one comma-separated line per message: sortable timestamp, category,
                // level, then the text. Every newline form in the text is replaced by the
                // substitute, so each message stays on a single line for LoadMessages.
                this.AppendMessageToFile(string.Format("{0:s},{1},{2},{3}{4}", timeStamp, category, logLevel, text.Replace(Environment.NewLine, Constant.NewLineSubstituteInFile).Replace("\n", Constant.NewLineSubstituteInFile).Replace("\r", Constant.NewLineSubstituteInFile), Environment.NewLine));
            }

            this.GetOrCreateMessageCategory(category).AddMessage(timeStamp, text, logLevel);

            if (logLevel == LogLevel.Error)
            {
                // Errors only bring the messages pane forward; UserError below also shows the text
                // in an error dialog.
                this.dockSiteService.OpenToolWindow(Constant.MessagesPaneName);
            }

            if (logLevel == LogLevel.UserError)
            {
                this.dockSiteService.OpenToolWindow(Constant.MessagesPaneName);
                this.messageBoxService.ShowError(text);
            }
        }

        public void ClearMessages()
        {
            // The category named Status bar keeps its messages; clearing the others raises a
            // Reset, which each MessageCategory logs.
            foreach (IMessageCategory messageCategory in this.Categories.Where(c => c.Name != "Status bar"))
            {
                messageCategory.Messages.Clear();
            }
        }

        public void LoadMessages()
        {
            // Returns without clearing when no project is open or no messages file exists, so the
            // in-memory messages stay.
            if (!this.projectPropertiesService.IsProjectOpen || string.IsNullOrEmpty(this.projectPropertiesService.ProjectPath) || !File.Exists(this.MessagesFilePath))
            {
                return;
            }

            this.ClearMessages();

            foreach (string line in File.ReadLines(this.MessagesFilePath))
            {
                // The split is limited to four columns so commas inside the message text stay in
                // the last one; for example, ts,General,Error,a,b gives the message a,b.
                string[] columns = line.Split(new[] { ',' }, 4);
                DateTime timeStamp = DateTime.Parse(columns[0]);
                string category = columns[1];
                LogLevel logLevel = (LogLevel)Enum.Parse(typeof(LogLevel), columns[2]);
                string message = columns[3].Replace(Constant.NewLineSubstituteInFile, Environment.NewLine);
                this.GetOrCreateMessageCategory(category).AddMessage(timeStamp, message, logLevel);
            }

            this.MessagesReloaded.Fire(this, EventArgs.Empty);
        }

        private IMessageCategory GetOrCreateMessageCategory(string category)
        {
            if (this.messageCategories.ContainsKey(category))
            {
                return this.messageCategories[category];
            }

            // Off the UI thread, the lookup is rerun synchronously through the dispatcher, so new
            // categories are only created and added to Categories on the UI thread.
            if (!Application.Current.CheckAccess())
            {
                return (IMessageCategory)Application.Current.Dispatcher.Invoke(new Func<string, IMessageCategory>(this.GetOrCreateMessageCategory), category);
            }

            var messageCategory = new MessageCategory() { Name = category };

            this.messageCategories[category] = messageCategory;

            this.Categories.Add(messageCategory);

            return messageCategory;
        }

        /// <summary>
        /// Clears before delegating, so a newly opened project without a messages file does not
        /// show the previous project's messages; the public LoadMessages clears again when the file
        /// exists.
        /// </summary>
        private void LoadMessages(IProjectPropertiesService projectPropertiesService)
        {
            if (!projectPropertiesService.IsProjectOpen || string.IsNullOrEmpty(projectPropertiesService.ProjectPath))
            {
                return;
            }

            this.ClearMessages();
            this.LoadMessages();
        }

        /// <summary>
        /// A missing directory or denied access is ignored, so AddMessage still adds the message to
        /// its category afterwards.
        /// </summary>
        private void AppendMessageToFile(string message)
        {
            try
            {
                // Serializes appends from concurrent AddMessage callers to the one file.
                lock (this.writerLock)
                {
                    File.AppendAllText(this.MessagesFilePath, message);
                }
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
