namespace TelriRa.Common.Progress.Private
{
    using System;
    using System.ComponentModel.Composition;

    using TelriRa.Common.Messages;
    using TelriRa.AutomationPortal.Api.Progress;
    using TelriRa.CommonSystemServices.Assertion;

    /// <summary>
    /// Creates a new <see cref="ProgressDialogViewModel"/>.
    /// </summary>
    [Export(typeof(IProgressDialogViewModelProvider))]
    internal class ProgressDialogViewModelProvider : IProgressDialogViewModelProvider
    {
        /// <summary>
        /// Imported once and handed to every view model this provider creates.
        /// </summary>
        private readonly IMessageService messageService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialogViewModelProvider"/> class.
        /// </summary>
        /// <param name="messageService">
        /// Service used to publish <see cref="IMessage"/>.
        /// </param>
        [ImportingConstructor]
        public ProgressDialogViewModelProvider(IMessageService messageService)
        {
            this.messageService = messageService;
        }

        /// <summary>
        /// Creates a new <see cref="ProgressDialogViewModel"/>.
        /// </summary>
        /// <param name="progressInformation">
        /// The progress information.
        /// </param>
        /// <returns>
        /// A <see cref="ProgressDialogViewModel"/>.
        /// </returns>
        public ProgressDialogViewModel Provide(ProgressInformation progressInformation)
        {
            // Fails here, before a view model is built around a null report.
            Assert.IsNotNull(progressInformation, "progressInformation");

            // Each call yields a new view model, and all of them share the one imported message
            // service.
            return new ProgressDialogViewModel(progressInformation, this.messageService);
        }
    }
}
