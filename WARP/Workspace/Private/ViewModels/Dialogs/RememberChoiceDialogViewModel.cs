using System.Windows.Input;
using Cinch;
using Microsoft.Practices.Prism.Commands;


namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs
{
    /// <summary>
    /// Dialog asking the user a question with Ok and No answers,
    /// with an option to remember the choice.
    /// </summary>
    public class RememberChoiceDialogViewModel : ViewModelBase
    {
        private readonly ICommand okCommand;
        private readonly ICommand noOkCommand;

        private string caption;

        /// <summary>
        /// Message shown on the title bar
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private string message;

        /// <summary>
        /// Message to ask the user
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        bool rememberChoice;
        /// <summary>
        /// Remember choice, shown as a check box
        /// </summary>
        public bool RememberChoice
        {
            get { return rememberChoice; }
            set { rememberChoice = value; }
        }

        string yesText;

        /// <summary>
        /// Text on Ok button
        /// </summary>
        public string OkText
        {
            get { return yesText; }
            set { yesText = value;}
        }
        string noText;

        /// <summary>
        /// Text shown on No button
        /// </summary>
        public string NoText
        {
            get { return noText; }
            set { noText = value;}
        }

        string cancelText;

        /// <summary>
        /// Text shown on Cancel button
        /// </summary>
        public string CancelText 
        { 
            get { return cancelText; }
            set { cancelText = value; }
        }

        /// <summary>
        /// Command for Ok
        /// </summary>
        public ICommand OkCommand
        {
            get { return okCommand; }
        }

        /// <summary>
        /// Command for No
        /// </summary>
        public ICommand NoCommand
        {
            get { return noOkCommand; }
        }

        /// <summary>
        /// Cancel is cleared by both Ok and No, because both are answers; it is never set to true
        /// in this class.
        /// </summary>
        private bool cancel ;

        /// <summary>
        /// Whether the dialog was cancelled
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set {cancel = value ; }
        }

        /// <summary>
        /// Both commands take no parameter and can always execute.
        /// </summary>
        public RememberChoiceDialogViewModel()
        {

            this.okCommand = new DelegateCommand(() => OnOkCommand());
            this.noOkCommand = new DelegateCommand(() => OnNoOkCommand());
        }

        /// <summary>
        /// On Ok Clicked
        /// </summary>
        private void OnOkCommand()
        {
            this.Cancel = false;
            // True tells the owner that the user answered Ok; RememberChoice is read by the caller
            // afterwards.
            this.RaiseCloseRequest(true);
        }

        /// <summary>
        /// On No Clicked
        /// </summary>
        private void OnNoOkCommand()
        {
            // No is a real answer, not a cancel, so Cancel is cleared here too.
            this.Cancel = false;
            // False tells the owner that the user answered No.
            this.RaiseCloseRequest(false);
        }
    }
}
