using System.Threading.Tasks;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Api.Progress
{
    public class ProgressInformation
    {
        private readonly bool m_ShowMessages;

        /// <summary>
        /// Leaves ShowMessages false.
        /// </summary>
        public ProgressInformation(string title, string description, string errorMessage, Task task) : this(title, description, errorMessage, task, false)
        {

        }

        public ProgressInformation(string title, string description, string errorMessage, Task task, bool showMessages)
        {
            m_ShowMessages = showMessages;

            // Title, description and error message each need non-whitespace text, and the task
            // must not be null. Every value is fixed after construction.
            Assert.IsNotNullOrWhiteSpace(title);
            Assert.IsNotNullOrWhiteSpace(description);
            Assert.IsNotNullOrWhiteSpace(errorMessage);
            Assert.IsNotNull(task);
            
            Title = title;
            Description = description;
            ErrorMessage = errorMessage;
            // The task is only stored here. It is not started or awaited.
            Task = task;
        }

        /// <summary>
        ///     Title of UI container for the progress related UI elements
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        ///     Description of current operation
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        ///     Error message to show if there is an error thrown by the task
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        ///     Task that will be waited for to complete.
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        ///     Whether to show messages to user in message box, for example for errors and cancel messages.
        /// </summary>
        public bool ShowMessages
        {
            get { return m_ShowMessages; }
        }
    }
}
