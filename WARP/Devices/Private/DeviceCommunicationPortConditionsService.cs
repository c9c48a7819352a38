/*
 * Keeps each device's communication ports enabled or disabled according to the device's property
 * values, re-checking whenever the portal object repository adds a device or reports a property
 * change on one. Start hooks both repository events and Stop unhooks them; the check itself
 * unhooks while it writes and re-hooks afterwards, so repository events raised during the update
 * are not handled.
 */
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;

namespace TelriRa.AutomationPortal.Devices.Private
{
  [Export]
  class DeviceCommunicationPortConditionsService
  {
    private readonly IRepository<IPortalObject> _portalObjectRepository;

    [ImportingConstructor]
    public DeviceCommunicationPortConditionsService(IRepository<IPortalObject> portalObjectRepository)
    {
      _portalObjectRepository = portalObjectRepository;
    }

    public void Start()
    {
      // Removing before adding makes repeated Start calls leave exactly one subscription, since
      // removing an absent handler does nothing.
      _portalObjectRepository.EntityPropertyChanged -= EntityPropertyChanged;
      _portalObjectRepository.EntityPropertyChanged += EntityPropertyChanged;
      _portalObjectRepository.CollectionChanged -= RepositoryObjectOnCollectionChanged;
      _portalObjectRepository.CollectionChanged += RepositoryObjectOnCollectionChanged;
    }

    public void Stop()
    {
      _portalObjectRepository.EntityPropertyChanged -= EntityPropertyChanged;
      _portalObjectRepository.CollectionChanged -= RepositoryObjectOnCollectionChanged;
    }

    private void RepositoryObjectOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.NewItems == null)
        return;

      // Only device objects among the added items are checked; other portal objects are ignored.
      foreach (var newCommunicationPort in e.NewItems.OfType<IDevicePortalObject>())
        OnDeviceAdded(newCommunicationPort);
    }

    private void EntityPropertyChanged(object sender, Data.Private.EntityPropertyChangedEventHandler<IPortalObject> e)
    {
      var deviceAdded = e.Entity as IDevicePortalObject;

      if (deviceAdded == null)
        return;

      // Any property change on a device re-evaluates all of its conditional ports, not just ports
      // whose conditions name that property.
      OnDeviceAdded(deviceAdded);
    }

    private void OnDeviceAdded(IDevicePortalObject communicationPort)
    {
      Stop();
      try
      {
        // Ports without conditions are skipped and keep their current Enabled value.
        var infeasibleCommunicationPorts = communicationPort.CommunicationPorts.OfType<Api.Connection.CommunicationPort>().Where(c => c.Conditions.Any());

        // A port is enabled only when every condition matches, compared case-insensitively; e.g.
        // device property Mode = "AUTO" satisfies a condition Mode/"auto". A missing property
        // reads as an empty string.
        foreach (var portal in infeasibleCommunicationPorts)
          portal.Enabled = portal.Conditions.All(condition =>
          communicationPort.GetPropertyValueOrDefault(condition.Property, string.Empty).Equals(condition.Value, System.StringComparison.InvariantCultureIgnoreCase));
      }
      finally
      {
        Start();
      }

    }
  }
}
