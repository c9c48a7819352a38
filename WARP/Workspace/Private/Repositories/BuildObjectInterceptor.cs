/*
 * Locks or unlocks connected portal objects while an object builds. The constructor subscribes to
 * the repository's EntityPropertyChanged event. When an entity's IsBuilding property changes, the
 * handler copies that flag into IsLocked on several groups of objects: those the connection
 * service reports as connected to the entity, their sub-objects, the parent solution objects of
 * solution parts referenced by device objects, and the connection objects among them.
 * InitializeFunctionality re-subscribes and Dispose unsubscribes.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Data.Private;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories;

[Export]
internal class BuildObjectInterceptor
{
	private readonly IRepository<IPortalObject> _repository;

	private readonly IConnectionsService _connectionService;

	private readonly ISolutionsService _solutionsService;

	[ImportingConstructor]
	public BuildObjectInterceptor(IRepository<IPortalObject> repository, IConnectionsService connectionService, ISolutionsService solutionsService)
	{
		_repository = repository;
		_connectionService = connectionService;
		_solutionsService = solutionsService;
		_repository.EntityPropertyChanged += OnEntityPropertyChanged;
	}

	public void InitializeFunctionality()
	{
		// Removing before adding leaves exactly one subscription, even though the constructor
		// already subscribed.
		_repository.EntityPropertyChanged -= OnEntityPropertyChanged;
		_repository.EntityPropertyChanged += OnEntityPropertyChanged;
	}

	public void Dispose()
	{
		_repository.EntityPropertyChanged -= OnEntityPropertyChanged;
	}

	private void OnEntityPropertyChanged(object sender, EntityPropertyChangedEventHandler<IPortalObject> e)
	{
		if (e.PropertyChangedEventArgs.PropertyName != "IsBuilding")
		{
			return;
		}
		// Any entity that raises an IsBuilding change must implement IBuildable, or this cast
		// throws.
		bool isBuilding = ((IBuildable)e.Entity).IsBuilding;
		IEnumerable<IPortalObject> enumerable = _connectionService.GetAllConnectedObjects(e.Entity);
		foreach (IPortalObject item in enumerable)
		{
			item.IsLocked = isBuilding;
			LockSubPortalObjects(item as IHasSubPortalObjects, isBuilding);
			// Each item can match both checks; a failed "as" cast passes null, which the helper
			// ignores.
			LockSolutionPortalObjects(item as IDevicePortalObject, isBuilding);
		}
		foreach (IConnectionObject objectConnection in _connectionService.GetObjectConnections(enumerable))
		{
			((IPortalObject)objectConnection).IsLocked = isBuilding;
		}
	}

	private void LockSubPortalObjects(IHasSubPortalObjects portalObject, bool isLocked)
	{
		if (portalObject == null)
		{
			return;
		}
		foreach (IPortalObject subPortalObject in portalObject.SubPortalObjects)
		{
			subPortalObject.IsLocked = isLocked;
		}
	}

	private void LockSolutionPortalObjects(IDevicePortalObject devicePortalObject, bool isLocked)
	{
		if (devicePortalObject == null)
		{
			return;
		}
		IEnumerable<SolutionPart> referencedSolutionParts = _solutionsService.GetReferencedSolutionParts(devicePortalObject);
		// Distinct sets each parent solution once, even when several referenced parts share it.
		foreach (PortalObject item in referencedSolutionParts.Select((SolutionPart part) => part.ParentSolutionObject).Distinct())
		{
			item.IsLocked = isLocked;
		}
	}
}
