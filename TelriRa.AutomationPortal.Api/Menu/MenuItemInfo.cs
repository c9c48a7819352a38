/*
 * Describes one menu entry as XML attributes: its name, command string, image source and a
 * MenuItemTarget.
 */
using System;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.Menu
{
    [Serializable]
    public sealed class MenuItemInfo : IMenuItemInfo
    {
        #region Properties

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Command { get; set; }

        [XmlAttribute]
        public string ImageSource { get; set; }

        /// <summary>
        /// Written as an attribute holding the enum member's name.
        /// </summary>
        [XmlAttribute]
        public MenuItemTarget Target { get; set; }

        #endregion // Properties
    }
}
