/*
 * Base for a link between two connected objects, First and Second, each holding an id and a
 * resolved portal object in the inherited value store. Once both portal objects are set, either
 * before the two-argument constructor runs or by AttachToPortalObjects resolving them by id, the
 * link listens to their PropertyChanged events. From then on, most property changes on either end
 * mark every buildable object that the connections service reports as connected to First's portal
 * object as needing a rebuild. Changes to id, device name, part number or the build flag itself
 * are ignored.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <inheritdoc cref="IConnectionObject" />
    public abstract class ConnectionObject : PortalObject, IConnectionObject
    {
        protected ConnectionObject()
        {
        }

        protected ConnectionObject(ConnectedObject source, ConnectedObject destination)
        {
            Assert.IsNotNull(source, "Source cannot be null");
            Assert.IsNotNull(destination, "Source cannot be null");

            First = source;
            Second = destination;
            // Subscribing reads PortalObject on both ends, so each end passed in must already
            // carry a non-null portal object.
            SubscribeToEvents();
        }

        public IConnectionsService ConnectionsService
        {
            get
            {
                if (ServiceLocator.Current == null) return null;
                return ServiceLocator.Current.GetInstance<IConnectionsService>();
            }
        }

        /// <inheritdoc cref="IConnectionObject" />
        public ConnectedObject First
        {
            get => GetValue<ConnectedObject>("First");
            set => SetValue(value, "First");
        }

        public string FirstDriverName
        {
            get => GetValue<string>("FirstDriverName");
            set => SetValue(value, "FirstDriverName");
        }

        /// <inheritdoc cref="IConnectionObject" />
        public ConnectedObject Second
        {
            get => GetValue<ConnectedObject>("Second");
            set => SetValue(value, "Second");
        }

        public string SecondDriverName
        {
            get => GetValue<string>("SecondDriverName");
            set => SetValue(value, "SecondDriverName");
        }

        IConnectedObject IConnectionObject.First => First;
        IConnectedObject IConnectionObject.Second => Second;

        protected void SetBuildNeeded()
        {
            // Without the service or a resolved first portal object no lookup can run, so no build
            // flag is touched; results that are not IBuildable are skipped.
            if (ConnectionsService == null ||
                First.PortalObject == null)
                return;

            foreach (var connectedObject in ConnectionsService.GetAllConnectedObjects(First.PortalObject)
                .OfType<IBuildable>())
                connectedObject.IsBuildRequired = true;
        }

        public override void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            Assert.IsNotNull(portalObjectProvider, "portalObjectProvide cannot be null!");

            base.AttachToPortalObjects(portalObjectProvider);

            // Each end is resolved by its stored id through the provider; subscribing below then
            // needs both results to be non-null.
            First.PortalObject = portalObjectProvider(First.Id);
            Second.PortalObject = portalObjectProvider(Second.Id);

            SubscribeToEvents();
        }

        public bool IsConnected(Guid id)
        {
            // A link with a missing end matches no id; otherwise the id may match either end.
            if (First == null || Second == null)
                return false;

            if (First.Id == id)
                return true;

            return Second.Id == id;
        }


        #region Serializer events

        //  It is important to initialize the serializer with SubscribeToEvents-call.
        //  There are two sitautions for connectionobjects:
        //      (1) At creation: When the ConnectionObject is added to databse by a new connection.
        //      (2) At constructing object: The database is attached to portalobject from the xml document
        //          in onloaded. The method AttachToPortalObjects is overridden in this class.

        private void SubscribeToEvents()
        {
            First.PortalObject.PropertyChanged += PortalObject_Property_Changed;
            Second.PortalObject.PropertyChanged += PortalObject_Property_Changed;
        }

        private void PortalObject_Property_Changed(object sender, PropertyChangedEventArgs e)
        {
            // IsBuildRequired must be ignored because SetBuildNeeded itself sets it on connected
            // objects, which include these two ends; reacting to it would start another rebuild
            // pass from inside the handler.
            if (e.PropertyName == nameof(IIdentifiable.Id)
                || e.PropertyName == nameof(IDeviceType.DeviceName)
                || e.PropertyName == nameof(ICardDefinition.PartNumber)
                || e.PropertyName == nameof(IBuildable.IsBuildRequired))
                return;

            SetBuildNeeded();
        }

        #endregion
    }
}
