namespace TelriRa.ValriTec.WarpPlugin.Command
{
    using System;
    using System.Windows.Input;
    using TelriRa.ValriTec.WarpPlugin.Services;
    using TelriRa.ValriTec.WarpPlugin.Workspace;

    /// <summary>
    /// A command that logs an user out from the local client.
    /// </summary>
    public sealed class LogoutCommand : ICommand
    {
        /// <summary>
        /// Resolved on first use, so building the command never creates the authentication service.
        /// </summary>
        private readonly Lazy<IAuthenticationService> authenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogoutCommand" /> class.
        /// </summary>
        /// <param name="authenticationService">The authentication service.</param>
        public LogoutCommand(Lazy<IAuthenticationService> authenticationService)
        {
            this.authenticationService = authenticationService;
        }

        /// <inheritdoc/>
        event EventHandler ICommand.CanExecuteChanged
        {
            // WPF re-evaluates CanExecute on every requery, so the button follows login state
            // without this class raising its own event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <inheritdoc/>
        bool ICommand.CanExecute(object parameter)
        {
            return parameter is ICloudPortalObject cloudPortalObject &&
                authenticationService.Value.IsAuthenticated(
                    cloudPortalObject);
        }

        /// <inheritdoc/>
        async void ICommand.Execute(object parameter)
        {
            // Exceptions from LogoutAsync are not caught here. Other parameter types reach it as
            // null.
            await authenticationService.Value.LogoutAsync(parameter as
                ICloudPortalObject).ConfigureAwait(true);
        }
    }
}
