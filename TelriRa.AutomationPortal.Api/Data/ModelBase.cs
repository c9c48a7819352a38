/*
 * Observable base for models that can be bound to a portal object. While unbound it keeps its own
 * Id; once bound, Id reads the portal object's Id and can no longer be set.
 */
using System;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Data
{
    [System.Serializable]
    public abstract class ModelBase : NotifyPropertyChanged
    {
        public Guid Id
        {
            get => PortalObject?.Id ?? GetValue<Guid>();
            set
            {
                if (PortalObject != null)
                {
                    throw new InvalidOperationException("Id cannot be set if PortalObject exists. The PortalObject owns the Id, not this class.");
                }

                SetValue(value);
            }
        }

        [XmlIgnore]
        public IPortalObject PortalObject
        {
            get => GetValue<IPortalObject>();
            set
            {
                // Binding changes where Id comes from, so Id is announced too, but only when
                // PortalObject really changed.
                if (SetValue(value))
                {
                    FirePropertyChanged(() => Id);
                }
            }
        }

        public virtual void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            // Looks up the portal object by the stored Id, and whatever the provider returns, even
            // null, becomes PortalObject.
            PortalObject = portalObjectProvider(Id);
        }
    }
}
