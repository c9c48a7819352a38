/*
 * Enlarges the window size stored in the portal's settings file in the user's roaming application
 * data folder, so that it is at least the given width and height while keeping its stored origin.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TelriRa.IxDeviceTypePlugin
{
    [Export(typeof(ISetIxWindowSizeSettings))]
    internal partial class SetIxWindowSizeSettings : ISetIxWindowSizeSettings
    {
        public void SetMinWindowSize(int width, int height)
        {
            var applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var portalSettingsFileName = Path.Combine(applicationFolder, SettingsFileName);

            var settingsFileExists = File.Exists(portalSettingsFileName);
            // With no existing settings file, nothing is created or written.
            if (!settingsFileExists)
            {
                return;
            }

            try
            {
                var xDocument = XDocument.Load(portalSettingsFileName);
                XAttribute attribute = xDocument
                    .Root
                    .Element(PortalSettingsElement)
                    .Attribute(AppSettingsKey);

                // The attribute holds four comma-separated integers; e.g. 10,20,810,620 with width
                // 1024 and height 768 becomes 10, 20, 10+max(800,1024)=1034 and
                // 20+max(600,768)=788, while a stored size that is already larger is kept.
                var values = attribute.Value.Split(',').Select(int.Parse).ToArray();
                var newValue = string.Format(WindowSizeValueTemplate, values[0], values[1],
                    values[0] + Math.Max(values[2] - values[0], width),
                    values[1] + Math.Max(values[3] - values[1], height));

                attribute.SetValue(newValue);
                xDocument.Save(portalSettingsFileName);
            }
            catch (Exception)
            {
                // Fail when writing user profile.
            }
        }
    }
}
