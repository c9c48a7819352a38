/*
 * Supplies the designer workspace with view models for connection models and is discovered through
 * MEF export. The workspace is expected to call SupportsModel first and then Provide for models
 * that pass. Provide wraps the source connector as fully created. It wraps the destination as
 * floating or fully created depending on its Id. It then builds a ConnectionViewModel that
 * receives every injected service plus both connector view models.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.AutomationPortal.Workspace.Private.PathFinders;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
	[System.ComponentModel.Composition.Export(typeof(IWorkSpaceDesignerItemViewModelImplementationProvider))]
	internal class ConnectionViewModelProvider : IWorkSpaceDesignerItemViewModelImplementationProvider
	{
		private readonly IUIVisualizerService uiVisualizerService;
		private readonly IModelBaseRepository modelBaseRepository;
		private readonly IConnectionPropertyDialogViewModelProvider connectionPropertyDialogViewModelProvider;
		private readonly IPathFinder pathFinder;
		/// <summary>
		/// All exported context menu providers, passed unchanged to each ConnectionViewModel built
		/// here.
		/// </summary>
		private readonly IEnumerable<IContextMenuItemViewModelsProvider> contextMenuProviders;

		[System.ComponentModel.Composition.ImportingConstructor]
		public ConnectionViewModelProvider(
			IUIVisualizerService uiVisualizerService,
			IModelBaseRepository modelBaseRepository,
			IConnectionPropertyDialogViewModelProvider connectionPropertyDialogViewModelProvider,
			IPathFinder pathFinder,
			[System.ComponentModel.Composition.ImportMany] IEnumerable<IContextMenuItemViewModelsProvider> contextMenuProviders)
		{
			this.uiVisualizerService = uiVisualizerService;
			this.modelBaseRepository = modelBaseRepository;
			this.connectionPropertyDialogViewModelProvider = connectionPropertyDialogViewModelProvider;
			this.pathFinder = pathFinder;
			this.contextMenuProviders = contextMenuProviders;
		}

		bool IWorkSpaceDesignerItemViewModelImplementationProvider.SupportsModel(ModelBase model)
		{
			// Exact type comparison, so a model of a type derived from Connection is not matched.
			return model.GetType() == typeof(Connection);
		}

		IWorkSpaceDesignerItemViewModel IWorkSpaceDesignerItemViewModelImplementationProvider.Provide(ModelBase model)
		{
			Assert.IsNotNull(model);

			// The cast throws InvalidCastException for any other model type, which is why
			// SupportsModel must be checked first.
			var connection = (Connection)model;
			Assert.IsNotNull(connection);

			// The source end is always wrapped as fully created, with no Id check.
			var sourceConnector = new FullyCreatedConnectorViewModel(modelBaseRepository, connection.SourceConnector);

			ConnectorViewModel destinationConnector;
			// An empty Id marks a destination not yet attached to a device. The cast below then
			// requires that connector to be a FloatingConnector; any other type would throw.
			if (connection.DestinationConnector.Id == System.Guid.Empty)
			{
				destinationConnector = new FloatingConnectorViewModel((FloatingConnector)connection.DestinationConnector);
			}
			else
			{
				destinationConnector = new FullyCreatedConnectorViewModel(modelBaseRepository, connection.DestinationConnector);
			}

			return new ConnectionViewModel(uiVisualizerService, modelBaseRepository, connectionPropertyDialogViewModelProvider, pathFinder, sourceConnector, destinationConnector, connection, contextMenuProviders);
		}
	}
}
