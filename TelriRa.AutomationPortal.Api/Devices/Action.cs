/*
 * Base class for device actions: each constructor call gets the part composer from the service
 * locator and composes the new instance before derived constructor bodies run.
 */
using Microsoft.Practices.ServiceLocation;
using TelriRa.Common.Composition;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public abstract class Action
    {
        protected Action()
        {
            IPartComposer partComposer = ServiceLocator.Current.GetInstance<IPartComposer>();
            partComposer.Compose(this);
        }

        public abstract void Execute(params object[] args);
    }
}
