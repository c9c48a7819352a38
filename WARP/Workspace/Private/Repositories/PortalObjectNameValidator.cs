/*
 * Keeps portal object names unique in the repository once InitializeFunctionality has subscribed.
 * A newly added object with a non-empty name is renamed, and so is any object whose Name changes.
 * The new name comes from naming rules applied with the default device-name text, then made
 * distinct from every other object's name. While it assigns the name, the property handler is
 * detached so the assignment does not re-enter it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Data.Private;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories;

[Export]
internal class PortalObjectNameValidator
{
	private readonly IRepository<IPortalObject> _repository;

	private readonly IUniqueNameCreator _uniqueNameCreator;

	[ImportingConstructor]
	public PortalObjectNameValidator(IRepository<IPortalObject> repository, IUniqueNameCreator uniqueNameCreator)
	{
		_repository = repository;
		_uniqueNameCreator = uniqueNameCreator;
	}

	public void InitializeFunctionality()
	{
		// Each pair removes before it adds, so repeated calls never stack handlers.
		_repository.CollectionChanged -= OnCollectionChanged;
		_repository.CollectionChanged += OnCollectionChanged;
		_repository.EntityPropertyChanged -= OnEntityPropertyChanged;
		_repository.EntityPropertyChanged += OnEntityPropertyChanged;
	}

	private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Only additions are checked; removals, replacements and resets are ignored.
		if (e.Action != NotifyCollectionChangedAction.Add)
		{
			return;
		}
		foreach (IPortalObject item in e.NewItems.Cast<IPortalObject>())
		{
			if (!string.IsNullOrEmpty(item.Name))
			{
				// Only the property handler is detached here, so the Name assignment does not
				// trigger OnEntityPropertyChanged again.
				UnInitializeFunctionality();
				item.Name = GenerateUniqueName(item, item.Name);
				InitializeFunctionality();
			}
		}
	}

	public void UnInitializeFunctionality()
	{
		_repository.EntityPropertyChanged -= OnEntityPropertyChanged;
	}

	private void OnEntityPropertyChanged(object sender, EntityPropertyChangedEventHandler<IPortalObject> e)
	{
		if (e.PropertyChangedEventArgs.PropertyName != "Name")
		{
			return;
		}
		UnInitializeFunctionality();
		e.Entity.Name = GenerateUniqueName(e.Entity, e.Entity.Name);
		InitializeFunctionality();
	}

	private string GenerateUniqueName(IPortalObject portalObject, string requestedName)
	{
		// The object itself is excluded so that its current name does not count as taken.
		IEnumerable<IPortalObject> arg = _repository.GetAll().Except(new IPortalObject[1] { portalObject });
		IEnumerable<string> existingNames = arg.Select((IPortalObject other) => other.Name);
		string name = _uniqueNameCreator.ApplyNamingRules(requestedName, ApplicationTexts.WorkspaceDeviceDefaultName);
		return _uniqueNameCreator.Create(name, existingNames);
	}
}
