/*
 * Registers a menu item for a device together with a script command.
 */
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IMenuItemService
    {
        void Add(IDevice device, IMenuItemInfo menuItem, ICommand command);
    }
}
