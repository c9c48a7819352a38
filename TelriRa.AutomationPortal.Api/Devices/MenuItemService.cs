/*
 * Adds a menu item and its command to a device, working only with the concrete Device,
 * MenuItemInfo and Command types.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [Export(typeof (IMenuItemService))]
    public class MenuItemService : IMenuItemService
    {
        void IMenuItemService.Add(IDevice device, IMenuItemInfo menuItem, ICommand command)
        {
            // Any argument that is null or not of the expected concrete type makes the call return
            // silently, adding nothing.
            var concreteDevice = device as Device;
            if (concreteDevice == null)
            {
                return;
            }

            var menuItemInfo = menuItem as MenuItemInfo;
            if (menuItemInfo == null)
            {
                return;
            }

            var concreteCommand = command as Command;
            if (concreteCommand == null)
            {
                return;
            }

            // The item and the command are added together, one each, so this method never grows
            // one list without the other.
            concreteDevice.MenuItems.Add(menuItemInfo);
            concreteDevice.Commands.Add(concreteCommand);
        }
    }
}
