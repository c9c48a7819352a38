/*
 * Keeps a list of designer item view models in step with the model repository, and handles the
 * workspace's delete, copy, paste, connection drawing, issue list and stacking order. Repository
 * change events flow through AddNewItems and RemoveOldItems into Items, and each change there is
 * recorded as an undo unit or clears the undo history. A connection being dragged is held in
 * _currentConnection and lives in the repository as a temporary model until the drag ends. While
 * that field is set, repository changes skip undo handling, so the order of assigning and clearing
 * it around repository calls matters. Issues raised by the issue service are mirrored into view
 * models that remove themselves once they are resolved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.AutomationPortal.Api.Workspace.Models;
using TelriRa.AutomationPortal.Api.Workspace.Providers;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.CopyPaste;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.Undo;
using TelriRa.AutomationPortal.Undo.UndoUnits;
using TelriRa.AutomationPortal.Workspace.Delete;
using TelriRa.AutomationPortal.Workspace.Delete.Private.ViewModels;
using TelriRa.AutomationPortal.Workspace.Private.Controls.Events;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.AutomationPortal.Workspace.Private.Services;
using TelriRa.Common.Mvvm;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;
using log4net;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using Exception = System.Exception;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    [ExportViewModel("WorkSpaceDesignerViewModel")]
    [Export(typeof(IWorkspaceService))]
    internal class WorkspaceService : ActiveAwareViewModelBase, IWorkspaceService
    {
        /// <summary>
        /// Source of truth for workspace models; its CollectionChanged event drives Items.
        /// </summary>
        private readonly IModelBaseRepository _modelBaseRepository;
        private readonly ISolutionsService _solutionsService;
        private readonly IEnumerable<IConnectionLifecycleHandler> _connectionLifecycleHandler;
        private readonly IEnumerable<IConnectionModelProvider> _connectionModelProviders;
        private readonly IPossibleConnectionCreator _possibleConnectionCreator;
        private readonly ObservableCollection<IWorkSpaceDesignerItemViewModel> _items;
        private readonly ObservableCollection<object> _selectedItems;
        private readonly ObservableCollection<IssueContextViewModel> _issues;
        private readonly CollectionViewSource _issuesView;
        private readonly IWorkSpaceDesignerItemViewModelProvider _workSpaceDesignerItemViewModelProvider;
        private readonly IUIVisualizerService _uiVisualizerService;
        private readonly IUndoService _undoService;
        private readonly IIssueService _issueService;
        private readonly ICustomUIService _customUIService;
        private readonly IConnectionsService _connectionsService;
        private readonly IEnumerable<IModelBaseProvider> _modelBaseProviders;
        private readonly ICopyPasteService _copyPasteService;
        private readonly IWorkSpaceSelectionService _workSpaceSelectionService;
        private readonly IEnumerable<IDeleteWorkspaceObjects> _deleteWorkspaceProviders;
        private readonly IPortalObjectMutatorService _portalObjectMutatorService;
        private readonly ILoggerFacade _logger;
        private readonly IAssociatedObjectService _associatedObjectService;
        private readonly DelegateCommand _deleteSelectedItemsCommand;
        private readonly DelegateCommand<EventToCommandArgs> _connectionStartedCommand;
        private readonly DelegateCommand<EventToCommandArgs> _connectionInCreationCommand;
        private readonly AsyncDelegateCommand<EventToCommandArgs> _connectionCompletedCommand;
        private readonly DelegateCommand<EventToCommandArgs> _connectionCanceledCommand;
        private readonly DelegateCommand _copyCommand;
        private readonly DelegateCommand _pasteCommand;
        /// <summary>
        /// Connection being drawn by the user, from ConnectionStarted until it completes or is
        /// canceled; while it is non-null, AddNewItems and RemoveOldItems neither register undo
        /// units nor clear undo history.
        /// </summary>
        private IConnection _currentConnection;
        private readonly INotificationsService _notificationsService;

        [ImportingConstructor]
        public WorkspaceService(IModelBaseRepository modelBaseRepository,
            ISolutionsService solutionsService,
            IGlobalCommands globalCommands,
            [ImportMany] IEnumerable<IConnectionLifecycleHandler> connectionLifecycleHandler,
            [ImportMany] IEnumerable<IConnectionModelProvider> connectionModelProvider,
            IPossibleConnectionCreator possibleConnectionCreator,
            IWorkSpaceDesignerItemViewModelProvider workSpaceDesignerItemViewModelProvider,
            IUIVisualizerService uiVisualizerService,
            IUndoService undoService,
            IIssueService issueService,
            ICustomUIService customUIService,
            IConnectionsService connectionsService,
            [ImportMany] IEnumerable<IModelBaseProvider> modelBaseProviders,
            ICopyPasteService copyPasteService,
            IWorkSpaceSelectionService workSpaceSelectionService,
            [ImportMany] IEnumerable<IDeleteWorkspaceObjects> deleteWorkspaceProviders,
            IPortalObjectMutatorService portalObjectMutatorService,
            ILoggerFacade logger,
            INotificationsService notificationsService)
        {
            _modelBaseRepository = modelBaseRepository;
            _solutionsService = solutionsService;
            _connectionLifecycleHandler = connectionLifecycleHandler;
            _connectionModelProviders = connectionModelProvider;
            _possibleConnectionCreator = possibleConnectionCreator;
            _items = new ObservableCollection<IWorkSpaceDesignerItemViewModel>();
            // Selection bound from the view; it may hold objects other than designer item view
            // models, such as IO slots and device solution view models.
            _selectedItems = new ObservableCollection<object>();
            _issues = new ObservableCollection<IssueContextViewModel>();
            // Each selection change re-evaluates whether the delete and copy commands can run.
            _selectedItems.CollectionChanged += SelectedItemsOnCollectionChanged;
            // The view over _issues is what the UI binds to through IssuesView.
            _issuesView = new CollectionViewSource {Source = _issues};
            _workSpaceDesignerItemViewModelProvider = workSpaceDesignerItemViewModelProvider;
            _uiVisualizerService = uiVisualizerService;
            _undoService = undoService;
            _issueService = issueService;
            _customUIService = customUIService;
            _connectionsService = connectionsService;
            _modelBaseProviders = modelBaseProviders;
            _copyPasteService = copyPasteService;
            _workSpaceSelectionService = workSpaceSelectionService;
            _deleteWorkspaceProviders = deleteWorkspaceProviders;
            _portalObjectMutatorService = portalObjectMutatorService;
            _logger = logger;
            _notificationsService = notificationsService;

            // Issues from the issue service are mirrored into _issues by IssuesOnCollectionChanged
            // rather than shown directly.
            _issueService.Issues.CollectionChanged += IssuesOnCollectionChanged;
            _issues.CollectionChanged += (b, e) =>
                                         {
                                             if (e.Action == NotifyCollectionChangedAction.Reset)
                                                 LogManager.GetLogger(typeof(RecentProjectService)).Info("Issue list was reset.");
                                         };
            ((INotifyCollectionChanged) _modelBaseRepository).CollectionChanged += RepositoryOnCollectionChanged;
            _workSpaceSelectionService.SelectionChanged += WorkSpacySectionOnSelectionChanged;

            _deleteSelectedItemsCommand = new ActiveAwareDelegateCommand(this, DeleteSelectedItems, CanDeleteSelectedItems);
            _connectionStartedCommand = new DelegateCommand<EventToCommandArgs>(ConnectionStarted);
            _connectionInCreationCommand = new DelegateCommand<EventToCommandArgs>(ConnectionInCreation);
            _connectionCompletedCommand = new AsyncDelegateCommand<EventToCommandArgs>(ConnectionCompleted);
            _connectionCanceledCommand = new DelegateCommand<EventToCommandArgs>(ConnectionCanceled);
            _copyCommand = new ActiveAwareDelegateCommand(this, Copy, CanCopy);
            _pasteCommand = new ActiveAwareDelegateCommand(this, PasteAsync, CanPaste);

            // Registering with the global commands lets the shared Delete, Copy and Paste commands
            // reach this workspace.
            globalCommands.Delete.RegisterCommand(_deleteSelectedItemsCommand);
            globalCommands.Copy.RegisterCommand(_copyCommand);
            globalCommands.Paste.RegisterCommand(_pasteCommand);
        }

        public ObservableCollection<IWorkSpaceDesignerItemViewModel> Items => _items;

        public IList<object> SelectedItems => _selectedItems;
        public ICommand DeleteSelectedItemsCommand => _deleteSelectedItemsCommand;
        public ICommand ConnectionStartedCommand => _connectionStartedCommand;
        public ICommand ConnectionInCreationCommand => _connectionInCreationCommand;
        public ICommand ConnectionCompletedCommand => _connectionCompletedCommand;
        public ICommand ConnectionCanceledCommand => _connectionCanceledCommand;
        public ICommand CopyCommand => _copyCommand;
        public ICommand PasteCommand => _pasteCommand;

        public double MouseDragDeltaX
        {
            get => GetValue<double>(nameof(MouseDragDeltaX));
            set => SetValue(value, nameof(MouseDragDeltaX));
        }

        public double MouseDragDeltaY
        {
            get => GetValue<double>(nameof(MouseDragDeltaY));
            set => SetValue(value, nameof(MouseDragDeltaY));
        }

        public bool InPanMode
        {
            get => GetValue<bool>(nameof(InPanMode));
            set => SetValue(value, nameof(InPanMode));
        }

        /// <summary>
        /// Bindable view of the mirrored issue view models in _issues.
        /// </summary>
        public ICollectionView IssuesView => _issuesView.View;

        /// <summary>
        /// Delete is enabled when at least one selected object passes CanDeleteItem.
        /// </summary>
        private bool CanDeleteSelectedItems()
        {
            return _selectedItems.Any(CanDeleteItem);
        }

        /// <summary>
        /// A device solution can be deleted only when it exists and is not already marked deleted;
        /// null covers objects that are not device solutions.
        /// </summary>
        private bool CanDeleteDeviceSolution(DeviceSolutionViewModel deviceSolutionViewModel)
        {
            if (deviceSolutionViewModel == null)
                return false;

            return !deviceSolutionViewModel.IsDeleted;
        }

        /// <summary>
        /// Builds one confirmation entry per deletable selected object from the first delete
        /// provider whose SupportedType accepts it, shows the dialog, and deletes only if the
        /// dialog result is true; false or null cancels. First throws if no provider accepts an
        /// object.
        /// </summary>
        private void DeleteSelectedItems()
        {
            var deleteConfirmationDialogViewModel =
                new DeleteConfirmationDialogViewModel(_selectedItems.Where(CanDeleteItem).Select(b => _deleteWorkspaceProviders.First(d => d.SupportedType.IsInstanceOfType(b))
                                                                                                          .ProvideDeleteConfirmation(b)));

            if (_uiVisualizerService.ShowDialog(TelriRa.Localization.ApplicationTexts.DeleteTitle, deleteConfirmationDialogViewModel) != true)
                return;

            // The deletable objects are taken again from the current selection and copied to an
            // array, so the deletion loops do not depend on a live query over the selection.
            DeleteSelectedItems(_selectedItems.Where(CanDeleteItem).ToArray());
        }

        /// <summary>
        /// Deletes in two passes: IO nodes and device solution view models first, then all
        /// remaining objects. Each object goes to the first delete provider whose SupportedType
        /// accepts it.
        /// </summary>
        private void DeleteSelectedItems(IReadOnlyCollection<object> selectedItems)
        {
            var selected = selectedItems.ToArray();
            var objectsToDelete = selected.OfType<IIONode>().Cast<object>().Concat(selected.OfType<DeviceSolutionViewModel>()).ToArray();

            for (var index = 0; index < objectsToDelete.Length; index++)
            {
                var target = objectsToDelete[index];
                _deleteWorkspaceProviders.First(d => d.SupportedType.IsInstanceOfType(target)).Delete(target);
            }

            // Except yields only objects the first pass did not handle and also drops duplicates.
            objectsToDelete = selected.Except(objectsToDelete).ToArray();

            for (var index = 0; index < objectsToDelete.Length; index++)
            {
                var itemToDelete = objectsToDelete[index];
                _deleteWorkspaceProviders.First(d => d.SupportedType.IsInstanceOfType(itemToDelete)).Delete(itemToDelete);
            }
        }

        /// <summary>
        /// Begins drawing a connection; it is ignored while another connection is already in
        /// progress. The event arguments must be ConnectionStartedEventArgs whose connector data
        /// context is a FullyCreatedConnectorViewModel.
        /// </summary>
        private void ConnectionStarted(EventToCommandArgs e)
        {
            if (_currentConnection != null)
                return;

            var connectionStartedEventArgs = (ConnectionStartedEventArgs) e.EventArgs;
            var sourceConnector = (Connector)((FullyCreatedConnectorViewModel) connectionStartedEventArgs.ConnectorDataContext).Connector;
            // The loose end is a floating connector placed at the pointer, which
            // ConnectionInCreation moves as the pointer moves.
            var destinationConnector = new FloatingConnector()
                                       {
                                           Position = connectionStartedEventArgs.Position,
                                       };

            // _currentConnection is set before the repository add, so AddNewItems sees a
            // connection in progress and records no undo unit for this temporary model.
            _currentConnection = GetConnection(sourceConnector, destinationConnector);
            _modelBaseRepository.Add(_currentConnection as ModelBase);
        }

        /// <summary>
        /// Asks the first connection model provider that accepts this connector pair to build the
        /// connection model.
        /// </summary>
        private IConnection GetConnection(IConnector sourceConnector, IConnector destinationConnector)
        {
            return _connectionModelProviders.FirstOrDefault(b => b.SupportsConnectors(sourceConnector, destinationConnector))
                                            .Provide(sourceConnector, destinationConnector);
        }

        /// <summary>
        /// Moves the floating end of the connection being drawn to the reported position; it relies
        /// on ConnectionStarted having set _currentConnection.
        /// </summary>
        private void ConnectionInCreation(EventToCommandArgs e)
        {
            var connectionInCreationEventArgs = (ConnectionInCreationEventArgs) e.EventArgs;

            ((FloatingConnector) _currentConnection.DestinationConnector).Position = connectionInCreationEventArgs.Position;
        }

        /// <summary>
        /// Ends a drag on a target connector. The temporary connection is removed from the
        /// repository first, then a real connection is built between the two connectors. Any
        /// exception is logged and not rethrown, and the finally block always clears
        /// _currentConnection.
        /// </summary>
        private async Task ConnectionCompleted(EventToCommandArgs e)
        {
            try
            {
                var completedEventArgs = (ConnectionCompletedEventArgs) e.EventArgs;
                var sourceConnector = _currentConnection.SourceConnector;
                var destinationConnector = ((IConnectorViewModel) completedEventArgs.ConnectorDataContext).Connector;

                // Removed while _currentConnection is still set, so RemoveOldItems neither records
                // an undo unit nor clears undo history for the temporary model.
                _modelBaseRepository.Remove(_currentConnection as ModelBase);

                // Dropping onto a connector of the same portal object, compared by Id, creates
                // nothing.
                if (sourceConnector.PortalObject.Id == destinationConnector.PortalObject.Id)
                {
                    _currentConnection = null;
                    return;
                }

                // _currentConnection stays set during this await, so a connection model added here
                // also skips undo handling.
                await CreateConnectionBetweenAsync((Connector) sourceConnector, (Connector) destinationConnector);
            }
            catch (Exception exception)
            {
                _logger.Error("Unexpected error while connecting the devices.", exception);
            }
            finally
            {
                _currentConnection = null;
            }
        }

        /// <summary>
        /// Drops the temporary connection from the repository, then clears the drag state; the
        /// removal runs first so that it skips undo handling.
        /// </summary>
        private void ConnectionCanceled(EventToCommandArgs e)
        {
            _modelBaseRepository.Remove((ModelBase) _currentConnection);
            _currentConnection = null;
        }

        /// <summary>
        /// Copies the models of the selected designer item view models; selected objects of any
        /// other type are ignored. As an async void command handler, it lets exceptions from the
        /// copy reach the dispatcher.
        /// </summary>
        private async void Copy()
        {
            await _copyPasteService.CopyAsync(_selectedItems.OfType<IWorkSpaceDesignerItemViewModel>().Select(b => b.Model));
        }

        /// <summary>
        /// Copy needs a non-empty selection in which every portal object owner has a device that is
        /// non-null and not unique. Selected objects that are not portal object owners are not
        /// checked.
        /// </summary>
        private bool CanCopy()
        {
            var allDevicesCopyable = _selectedItems.OfType<IPortalObjectOwner>()
                                                   .Select(b => b.PortalObject.Device)
                                                   .All(b => b != null && !b.IsUnique);

            return _selectedItems.Any() && allDevicesCopyable;
        }

        private async void PasteAsync()
        {
            await _copyPasteService.PasteAsync();
        }

        /// <summary>
        /// Paste is always enabled, which is why selection changes refresh only delete and copy.
        /// </summary>
        private bool CanPaste()
        {
            return true;
        }

        /// <summary>
        /// True when a connection already joins the two portal objects in either direction; objects
        /// are compared by reference, not by Id.
        /// </summary>
        private bool ConnectionExists(Connector sourceConnector, Connector destinationConnector)
        {
            return _modelBaseRepository.GetOfType<Connection>()
                                       .Any(b => (ReferenceEquals(b.SourceConnector.PortalObject, sourceConnector.PortalObject) &&
                                                  ReferenceEquals(b.DestinationConnector.PortalObject, destinationConnector.PortalObject)) ||
                                                 (ReferenceEquals(b.SourceConnector.PortalObject, destinationConnector.PortalObject) &&
                                                  ReferenceEquals(b.DestinationConnector.PortalObject, sourceConnector.PortalObject)));
        }

        /// <summary>
        /// Creates a connection between two connectors, reporting warnings as issues. An existing
        /// link stops it. Otherwise the first lifecycle handler that supports the connector types
        /// creates a connection object. If none does, the possible-connection creator chooses ports
        /// and the method starts over through CreateConnectionAsync with those port names.
        /// </summary>
        private async Task CreateConnectionBetweenAsync(Connector sourceConnector, Connector destinationConnector)
        {
            if (ConnectionExists(sourceConnector, destinationConnector))
            {
                // The issue is attached to the source portal object and carries a no-op action.
                var alreadyConnectedLocalizationString = string.Format("{0} and {1} are already connected.",
                                                                       sourceConnector.PortalObject.Name, destinationConnector.PortalObject.Name);

                _issueService.Issues.Add(new IssueContext(sourceConnector.PortalObject, "Already connected",
                                                          alreadyConnectedLocalizationString, _ => { }, IssueType.Warning));
                return;
            }

            IConnectionObject connectionObject = null;
            var connectionLifecycleHandler = _connectionLifecycleHandler.FirstOrDefault(b => b.SupportsCreatingConnectionBetween(sourceConnector.Type,
                destinationConnector.Type));

            if (connectionLifecycleHandler != null)
                connectionObject = connectionLifecycleHandler.Create(sourceConnector, destinationConnector);

            // Reached when no lifecycle handler supports the connector types or the handler
            // returned null.
            if (connectionObject == null)
            {
                var possibleConnection = _possibleConnectionCreator.CreatePossibleConnection(sourceConnector, destinationConnector);

                if (possibleConnection == null)
                {
                    var noSuitableStandardConnectionLocalizationString = string.Format("No suitable connection between {0} and {1} was found.",
                                                                                       sourceConnector.PortalObject.Name, destinationConnector.PortalObject.Name);

                    _issueService.Issues.Add(new IssueContext(sourceConnector.PortalObject, "Standard connection",
                                                              noSuitableStandardConnectionLocalizationString, _ => { }, IssueType.Warning));
                    return;
                }

                var suitableStandardConnectionLocalizationString = string.Format("{0} and {1} were connected through the ports {2} and {3}.",
                                                                                 possibleConnection.First.PortalObject.Name, possibleConnection.Second.PortalObject.Name,
                                                                                 possibleConnection.First.PortName, possibleConnection.Second.PortName);

                // The chosen possible connection itself is cast to IPortalObject and becomes the
                // issue's subject.
                _issueService.Issues.Add(new IssueContext((IPortalObject) possibleConnection, "Standard connection",
                                                          suitableStandardConnectionLocalizationString, _ => { }, IssueType.Warning));
                // CreateConnectionAsync looks up connectors for the chosen ports, which must be
                // shown in Items, and comes back into this method with them.
                await CreateConnectionAsync(possibleConnection.First.PortalObject, possibleConnection.First.PortName, possibleConnection.Second.PortalObject, possibleConnection.Second.PortName);
                return;
            }

            // The connection model gets its portal object from the lifecycle handler, and adding
            // it to the repository puts it on the canvas.
            var connection = GetConnection(sourceConnector, destinationConnector);
            connection.PortalObject = (IPortalObject) connectionObject;
            _modelBaseRepository.Add((ModelBase) connection);

            // When the handler rejects the new object after creation, its container is deleted
            // again; the source side is still marked for build afterwards.
            if (!await connectionLifecycleHandler.OnCreatedAsync(connectionObject))
                DeleteContainerForItem((IPortalObject) connectionObject);

            MarkPlcParentForBuild(connection.SourceConnector.PortalObject);
        }

        /// <summary>
        /// Deletes the designer item showing the object by passing it through the same
        /// provider-based deletion as the selection.
        /// </summary>
        private void DeleteContainerForItem(IPortalObject obj)
        {
            var container = GetContainerForItem(obj);

            DeleteSelectedItems(new List<object> {container});
        }

        /// <summary>
        /// Every buildable object that the connections service reports as connected to the given
        /// object is flagged as needing a build.
        /// </summary>
        private void MarkPlcParentForBuild(IPortalObject portalObject)
        {
            foreach (var buildable in _connectionsService.GetAllConnectedObjects(portalObject).OfType<IBuildable>())
                buildable.IsBuildRequired = true;
        }

        /// <summary>
        /// Maps repository changes onto Items; Move and Replace actions are ignored.
        /// </summary>
        private void RepositoryOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddNewItems(e.NewItems.Cast<ModelBase>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveOldItems(e.OldItems.Cast<ModelBase>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset removes every shown model. RemoveOldItems copies this lazy query to a
                    // list before changing Items, so Items is not modified while it is being
                    // enumerated.
                    RemoveOldItems(Items.Select(b => b.Model));
                    break;
            }
        }

        /// <summary>
        /// Wraps each new model in a designer item view model from the provider and appends it,
        /// then renumbers the stacking order. The batch is recorded as one undo unit unless a
        /// connection drag is in progress or every item is a connection.
        /// </summary>
        protected void AddNewItems(IEnumerable<ModelBase> newItems)
        {
            var itemsToAdd = newItems.ToList();

            foreach (var node in itemsToAdd)
            {
                // A model whose Id is already shown fails the assertion.
                Assert.IsFalse(Items.Any(b => b.Id == node.Id), "The item is already shown in the workspace.");

                var providerItem = _workSpaceDesignerItemViewModelProvider.Provide(node);

                // ZIndex 0 means no position was given, so the item goes on top of its kind. For
                // example, with three drawing objects already shown, a new drawing object gets 4;
                // with five items of any kind, any other item gets 6. Normalization then
                // renumbers.
                if (providerItem.ZIndex == 0)
                {
                    if (providerItem is DrawingObjectViewModel)
                    {
                        var count = Items.OfType<DrawingObjectViewModel>().Count();
                        providerItem.ZIndex = count + 1;
                    }
                    else
                        providerItem.ZIndex = Items.Count + 1;
                }

                Items.Add(providerItem);
            }

            SetNormalizedZIndexPoints();

            if (_currentConnection != null)
                return;

            // Adding only connections clears the whole undo history instead of recording a unit.
            // All is true for an empty batch, so an empty add also clears it.
            if (itemsToAdd.All(b => b is Connection))
            {
                _undoService.ClearAllUndoUnits();
                return;
            }

            // The undo unit holds this service and the added models.
            _undoService.RegisterUndoUnit(new UndoAdd(Undo.Resources.UndoRedoTexts.Localized.UndoAddDescription, itemsToAdd, this));
        }

        /// <summary>
        /// Removes the designer item with the same Id for each model and ignores models that are
        /// not shown. Undo handling follows the same rules as AddNewItems.
        /// </summary>
        protected void RemoveOldItems(IEnumerable<ModelBase> oldItems)
        {
            var itemsToRemove = oldItems.ToList();

            foreach (var node in itemsToRemove)
            {
                var item = Items.FirstOrDefault(b => b.Id == node.Id);

                if (item != null)
                    Items.Remove(item);
            }

            if (_currentConnection != null)
                return;

            if (itemsToRemove.All(b => b is Connection))
            {
                _undoService.ClearAllUndoUnits();
                return;
            }

            // The batch is recorded as one delete undo unit that holds this service and the
            // removed models.
            new UndoDelete(Undo.Resources.UndoRedoTexts.Localized.UndoDeleteDescription, itemsToRemove, this).Register();
        }

        /// <summary>
        /// Creates a device on the UI dispatcher. InvokeAsync on an async lambda yields an
        /// operation whose result is itself a task, hence the double await. Returns false when the
        /// object declines in OnCreating, or when the post-creation mutation fails, in which case
        /// the new container is removed again.
        /// </summary>
        public async Task<bool> CreateDeviceAsync(IPortalObject portalObject, Point dropPoint)
        {
            return await await Application.Current.Dispatcher.InvokeAsync(async () =>
                                                             {
                                                                 if (!portalObject.OnCreating())
                                                                     return false;

                                                                 // A provider for the exact runtime type is
                                                                 // preferred, and the provider registered for
                                                                 // IPortalObject is the fallback; First throws if
                                                                 // neither exists.
                                                                 var modelBaseProvider = _modelBaseProviders.FirstOrDefault(b => b.SupportedType == portalObject.GetType()) ??
                                                                                         _modelBaseProviders.First(b => b.SupportedType == typeof(IPortalObject));
                                                                 var modelBase = modelBaseProvider.Provide(portalObject, dropPoint);

                                                                 // OnCreated is called before the model is added, so
                                                                 // the object is already initialized when the
                                                                 // repository event reaches AddNewItems.
                                                                 portalObject.OnCreated();
                                                                 _modelBaseRepository.Add(modelBase);

                                                                 if (await _portalObjectMutatorService.MutateOnCreatedAsync(portalObject))
                                                                     return true;

                                                                 RemoveContainerForItem(portalObject);
                                                                 return false;
                                                             });
        }

        /// <summary>
        /// Connects named ports of two objects. Both objects must already be shown in Items as
        /// connectable items with connectors of those names, otherwise the lookups throw.
        /// </summary>
        public async Task CreateConnectionAsync(IPortalObject sourceObject,
                                                string sourcePortName,
                                                IPortalObject destinationObject,
                                                string destinationPortName)
        {
            var sourceConnector = GetConnector(sourceObject, sourcePortName);
            var destinationConnector = GetConnector(destinationObject, destinationPortName);

            await CreateConnectionBetweenAsync(sourceConnector, destinationConnector);
        }

        /// <summary>
        /// During a drag, lights up items that accept the dragged object and fades the rest; every
        /// item's portal object must implement IDropTarget.
        /// </summary>
        public void HighlightValidDropTargets(IPortalObject draggedPortalObject)
        {
            foreach (var item in Items)
            {
                var isValidDropTarget = ((IDropTarget) item.PortalObject).IsValidDropTargetForObject(draggedPortalObject);

                item.IsHighlighted = isValidDropTarget;
                item.IsFaded = !isValidDropTarget;
            }
        }

        /// <summary>
        /// Resets every item's highlight and fade flags.
        /// </summary>
        public void RemoveHighlightedDropTargets()
        {
            foreach (var item in Items)
            {
                item.IsHighlighted = false;
                item.IsFaded = false;
            }
        }

        /// <summary>
        /// Finds the shown item by portal object Id, then its connector by name; First throws when
        /// either is missing.
        /// </summary>
        private Connector GetConnector(IPortalObject portalObject, string name)
        {
            return (Connector) (Items.First(b => b.PortalObject.Id == portalObject.Id) as IConnectableWorkspaceItem).Connectors.First(b => b.Name == name).Connector;
        }

        /// <summary>
        /// Finds the designer item whose model holds this exact portal object instance, or null.
        /// </summary>
        public IWorkSpaceDesignerItemViewModel GetContainerForItem(IPortalObject portalObject)
        {
            return Items.FirstOrDefault(b => ReferenceEquals(b.Model.PortalObject, portalObject));
        }

        /// <summary>
        /// Moves the selected items above all others while keeping their relative order. Example:
        /// unselected maximum 4 and selected items at 2 and 3 give 6 and 7, then normalization
        /// renumbers them to the top. With every item selected, DefaultIfEmpty starts from 0.
        /// </summary>
        public void BringSelectedItemsToFront()
        {
            if (Items.Count < 2)
                return;

            var notSelectedItems = Items.Except(_selectedItems.OfType<IWorkSpaceDesignerItemViewModel>());

            var maxValue = notSelectedItems.Select(b => b.ZIndex).DefaultIfEmpty().Max();

            foreach (var selectedItem in _selectedItems.OfType<IWorkSpaceDesignerItemViewModel>().OrderBy(b => b.ZIndex))
                selectedItem.ZIndex = ++maxValue+1;
            SetNormalizedZIndexPoints();
        }

        /// <summary>
        /// Moves the selected items below all others while keeping their relative order. Positive
        /// indices are first shifted up by the selection count to make room. Example: items at 1,
        /// 2, 3 with the item at 3 selected become 2, 3, 4; the unselected minimum is 2, so the
        /// selected item gets 0, and normalization renumbers all three to 1, 2, 3.
        /// </summary>
        public void SendSelectedItemsToBack()
        {
            if (Items.Count < 2)
                return;

            foreach (var frontItem in Items.Where(b => b.ZIndex > 0))
                frontItem.ZIndex = frontItem.ZIndex + _selectedItems.Count;

            var notSelectedItems = Items.Except(_selectedItems.OfType<IWorkSpaceDesignerItemViewModel>());

            var minValue = notSelectedItems.Select(b => b.ZIndex).DefaultIfEmpty().Min();

            foreach (var selectedItem in _selectedItems.OfType<IWorkSpaceDesignerItemViewModel>().OrderBy(b => b.ZIndex))
                selectedItem.ZIndex = --minValue-1;
            SetNormalizedZIndexPoints();
        }

        /// <summary>
        /// Moves each selected item one step down, swapping with an unselected item that holds the
        /// new index. Example: selected at 3 and unselected at 2 become 2 and 3. Lower items go
        /// first, and the lookup sees indices already changed in this loop.
        /// </summary>
        public void SendSelectedItemsBackward()
        {
            var notSelectedItems = Items.Except(_selectedItems.OfType<IWorkSpaceDesignerItemViewModel>()).ToList();

            foreach (var selectedItem in _selectedItems.OfType<IWorkSpaceDesignerItemViewModel>().OrderBy(b => b.ZIndex))
            {
                selectedItem.ZIndex = selectedItem.ZIndex - 1;

                var target = notSelectedItems.FirstOrDefault(b => b.ZIndex == selectedItem.ZIndex);

                if(target != null)
                    target.ZIndex = target.ZIndex + 1;
            }

            SetNormalizedZIndexPoints();
        }

        /// <summary>
        /// Mirror of SendSelectedItemsBackward: each selected item moves one step up and swaps with
        /// an unselected item at the new index.
        /// </summary>
        public void BringSelectedItemsForward()
        {
            var notSelectedItems = Items.Except(_selectedItems.OfType<IWorkSpaceDesignerItemViewModel>()).ToList();

            foreach (var selectedItem in _selectedItems.OfType<IWorkSpaceDesignerItemViewModel>().OrderBy(b => b.ZIndex))
            {
                selectedItem.ZIndex = selectedItem.ZIndex + 1;

                var target = notSelectedItems.FirstOrDefault(b => b.ZIndex == selectedItem.ZIndex);

                if(target != null)
                    target.ZIndex = target.ZIndex - 1;
            }

            SetNormalizedZIndexPoints();
        }

        /// <summary>
        /// Renumbers ZIndex to consecutive values starting at 1, group by group in the order
        /// Enum.GetValues returns them, which is by underlying value. Within each group the current
        /// order is kept. Items with a negative ZIndex and connection-group items keep their
        /// values. Example: 5, 9 in the first group and 3 in the next become 1, 2 and 3.
        /// </summary>
        private void SetNormalizedZIndexPoints()
        {
            var normalizedZIndexNumber = 0;

            foreach (WorkspaceZIndexGroup workspaceZIndexGroup in Enum.GetValues(typeof(WorkspaceZIndexGroup)))
            {
                foreach (var item in Items.Where(b => b.ZIndex >= 0 && b.ZIndexGroup == workspaceZIndexGroup && b.ZIndexGroup != WorkspaceZIndexGroup.Connection)
                                          .OrderBy(b => b.ZIndex))
                    item.ZIndex = ++normalizedZIndexNumber;
            }
        }

        /// <summary>
        /// Deletes the object's container directly through the first matching delete provider,
        /// without the two-pass ordering used for the selection.
        /// </summary>
        private void RemoveContainerForItem(IPortalObject portalObject)
        {
            var container = GetContainerForItem(portalObject);

            _deleteWorkspaceProviders.First(d => d.SupportedType.IsInstanceOfType(container)).Delete(container);
        }

        /// <summary>
        /// Refreshes delete and copy, whose CanExecute depends on the selection.
        /// </summary>
        private void SelectedItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ((DelegateCommandBase) _deleteSelectedItemsCommand).RaiseCanExecuteChanged();
            ((DelegateCommandBase) _copyCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Syncs IsSelected on every item with the selection service by Id, and copies the flag
        /// onto the model when it is a workspace device.
        /// </summary>
        private void WorkSpacySectionOnSelectionChanged(object sender, System.EventArgs e)
        {
            foreach (var workSpaceDesignerItemViewModel in Items)
            {
                var isSelected = _workSpaceSelectionService.Selections.Any(b => b.Id == workSpaceDesignerItemViewModel.Id);

                workSpaceDesignerItemViewModel.IsSelected = isSelected;

                var elementDevice = workSpaceDesignerItemViewModel.Model as IWorkspaceDevice;

                if (elementDevice == null)
                    continue;

                elementDevice.IsSelected = isSelected;
            }
        }   

        /// <summary>
        /// Mirrors issue service changes. Additions are wrapped once each, since a model already
        /// wrapped is skipped. A removal marks the wrapper resolved, and the property handler then
        /// takes it out of _issues. Reset clears the mirror.
        /// </summary>
        private void IssuesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    foreach (IssueContext newItem in e.NewItems)
                    {
                        if(_issues.Any(b => ReferenceEquals(b.Model, newItem)))
                            continue;

                        var model = new IssueContextViewModel(newItem);
                        model.PropertyChanged += IssueContextViewModelOnPropertyChanged;
                        _issues.Add(model);
                    }
                    break;
                }
                    
                case NotifyCollectionChangedAction.Remove:
                {
                    foreach (IssueContext oldItem in e.OldItems)
                    {
                        var target = _issues.FirstOrDefault(b => ReferenceEquals(b.Model, oldItem));

                        if (target == null)
                            continue;

                        target.IsResolved = true;
                    }

                    break;
                }
                case NotifyCollectionChangedAction.Reset:
                    _issues.Clear();
                    break;
            }
        }

        /// <summary>
        /// Removes a wrapper from _issues and unsubscribes from it once IsResolved becomes true;
        /// other property changes and a false value are ignored.
        /// </summary>
        private void IssueContextViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IssueContextViewModel.IsResolved))
                return;

            var issueContextViewModel = (IssueContextViewModel) sender;

            if (!issueContextViewModel.IsResolved)
                return;

            issueContextViewModel.PropertyChanged -= IssueContextViewModelOnPropertyChanged;
            _issues.Remove(issueContextViewModel);
        }

        /// <summary>
        /// Explicit interface forwarders expose AddNewItems and RemoveOldItems with the same undo
        /// handling.
        /// </summary>
        void IWorkspaceService.AddNewItems(IEnumerable<ModelBase> newItems)
        {
            AddNewItems(newItems);
        }

        void IWorkspaceService.RemoveOldItems(IEnumerable<ModelBase> oldItems)
        {
            RemoveOldItems(oldItems);
        }

        /// <summary>
        /// Deletable when it is an unlocked designer item, any IO slot, or a device solution not
        /// yet marked deleted; a locked designer item still passes if it also fits one of the other
        /// cases.
        /// </summary>
        private bool CanDeleteItem(object obj)
        {
            var workspaceItemViewModel = obj as IWorkSpaceDesignerItemViewModel;

            if (workspaceItemViewModel != null && !workspaceItemViewModel.IsLocked)
                return true;

            if (obj is IIOSlot)
                return true;

            return CanDeleteDeviceSolution(obj as DeviceSolutionViewModel);
        }
    }
}
