/*
 * Describes a menu item: name, command text, image source and target kind.
 */
namespace TelriRa.AutomationPortal.Api.Menu
{
    public interface IMenuItemInfo
    {
        string Name { get; set; }

        string Command { get; set; }

        string ImageSource { get; set; }

        MenuItemTarget Target { get; set; }
    }
}
