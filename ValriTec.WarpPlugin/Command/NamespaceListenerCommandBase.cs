/*
 * Implements ICommand for portal-object commands that are enabled only for a cloud-enabled object
 * whose namespace has a non-empty Id. CanExecute subscribes to the property changes of a portal
 * object the first time it is called with a cloud-enabled one. A later change to that object's
 * Properties raises CanExecuteChanged, so callers query CanExecute again. Execute passes an
 * IPortalObject to the subclass's ExecuteCommand and ignores any other parameter.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TelriRa.ValriTec.WarpPlugin.Extensions;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.ValriTec.WarpPlugin.Command
{
    public abstract class NamespaceListenerCommandBase : ICommand
    {
        private readonly Lazy<INamespaceService> _namespaceService;
        /// <summary>
        /// Per command instance, so only the first cloud-enabled object passed to CanExecute is
        /// subscribed; later objects are not.
        /// </summary>
        private bool _listenerAttached;
        private EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Lock-free add: if another thread replaced the field between the read and
                // CompareExchange, the loop rebuilds the combined delegate from the new value and
                // retries.
                EventHandler current = _canExecuteChanged;
                EventHandler original;
                do
                {
                    original = current;
                    var combined = (EventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, combined, original);
                }
                while (current != original);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                EventHandler current = _canExecuteChanged;
                EventHandler original;
                do
                {
                    original = current;
                    var removed = (EventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, removed, original);
                }
                while (current != original);
            }
        }
        protected NamespaceListenerCommandBase(Lazy<INamespaceService> namespaceService)
        {
            Assert.IsNotNull(namespaceService);
            _namespaceService = namespaceService;
        }
        public bool CanExecute(object parameter)
        {
            // A null, a non-portal parameter or an object that IsCloudEnabled rejects disables the
            // command before any subscription or namespace lookup.
            if (!(parameter is IPortalObject portalObject) || !portalObject.IsCloudEnabled())
            {
                return false;
            }

            if (!_listenerAttached)
            {
                portalObject.PropertyChanged += OnObjectPropertyChanged;
                _listenerAttached = true;
            }

            // An empty Guid Id means the object has no namespace to clear, so the command is
            // disabled.
            return _namespaceService.Value.GetNamespace(portalObject).Id != Guid.Empty;
        }

        public async void Execute(object parameter)
        {
            if (parameter is IPortalObject portalObject)
            {
                await ExecuteCommand(portalObject);
            }
        }

        protected abstract Task ExecuteCommand(IPortalObject ixPortalObject);

        private void OnObjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the Properties collection can change CanExecute here, so other
            // property names are ignored.
            if (!(sender is IPortalObject) ||
                e.PropertyName != nameof(IPropertyOwner.Properties))
            {
                return;
            }

            // The null check covers the case where nothing has subscribed to CanExecuteChanged.
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
