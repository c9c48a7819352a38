namespace TelriRa.IxDeviceTypePlugin
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using TelriRa.CommonSystemServices.IO;
    using TelriRa.IxDeviceTypePlugin.Api;
    using TelriRa.IxDeviceTypePlugin.Properties;

    /// <summary>
    /// Service containing methods to retrieve the specific settings of an ix device.
    /// This includes retrieval from or setting on a project's files.
    /// </summary>
    [Export(typeof(IIxDeviceSpecificationService))]
    internal class IxDeviceSpecificsService : IIxDeviceSpecificationService
    {
        /// <summary>
        /// A reference to the file reading/writing service.
        /// </summary>
        private readonly IFileService fileService;

        /// <summary>
        /// Initializes a new instance of the <see cref="IxDeviceSpecificsService"/> class.
        /// </summary>
        /// <param name="fileService">Injected file service that does all file IO tasks.</param>
        [ImportingConstructor]
        public IxDeviceSpecificsService(IFileService fileService)
        {
            this.fileService = fileService;
        }

        /// <summary>
        /// Reads the specifications of an ix device model from files in an Ix project on disk.
        /// </summary>
        /// <param name="path">File path to the folder where all files of an Ix project is stored.</param>
        /// <returns>An IxDevice containing specifications of an ix device.</returns>
        public async Task<IxDevice> ParseDeviceSpecificationsFromIxProjectAsync(string path)
        {
            // Resolution and name come from two different files under the project folder; both
            // must exist and match their patterns.
            var resolution = await this.GetDeviceMaxResolutionAsync(Path.Combine(path, Resources.plugin_with_revision_path));

            var name = await this.GetDeviceNameAsync(Path.Combine(path, Resources.plugin_path));

            return new IxDevice()
            {
                Name = name,
                Resolution = resolution
            };
        }

        /// <summary>
        /// Gets the name of an ix device by parsing a plugin.xml file.
        /// </summary>
        /// <param name="pluginPath">The file path to the plugin.xml file that all ix devices have.</param>
        /// <returns>The name of the ix device.</returns>
        private Task<string> GetDeviceNameAsync(string pluginPath)
        {
            return Task.Run(async () =>
            {
                var text = await this.fileService.ReadTextAsync(pluginPath);

                var regex = new Regex(Resources.regex_plugin_name);
                // Only the first match counts; no match makes the [0] index throw and faults the
                // task.
                return regex.Matches(text)[0].Groups[Resources.regex_plugin_name_result].Value;
            });
        }

        /// <summary>
        /// Gets the maximal supported resolution of an ix device by parsing the specified wpf.xml file.
        /// </summary>
        /// <param name="wpfXmlPath">The file path to the wpf.xml file that has specifications on supported resoltions.</param>
        /// <returns>The maximal supported resolution.</returns>
        private Task<Size> GetDeviceMaxResolutionAsync(string wpfXmlPath)
        {
            return Task.Run(async () =>
            {
                Size resolution;

                var text = await this.fileService.ReadTextAsync(wpfXmlPath);

                var regex = new Regex(Resources.regex_supported_resolutions);
                var parseResult = regex.Matches(text);

                // Width and height are parsed with int.Parse from the first match's named groups;
                // an empty or non-numeric group throws.
                resolution = new Size(
                    int.Parse(parseResult[0].Groups[Resources.regex_resolution_width].Value),
                    int.Parse(parseResult[0].Groups[Resources.regex_resolution_height].Value));

                return resolution;
            });
        }

        /// <summary>
        /// Sets settings of an ix device on a specified Ix project located on disk.
        /// Which settings are overridden is decided by this method.
        /// </summary>
        /// <param name="ixDevice">Ix device with settings.</param>
        /// <param name="projectPath">File path to the Ix project located on disk.</param>
        /// <returns>An async task.</returns>
        public Task SetIxDeviceSpecificSettingsAsync(IIxDevice ixDevice, string projectPath)
        {
            return Task.Run(async () =>
            {
                // Name and resolution live in the same file: it is read once, both replacements
                // are applied, and it is written once.
                var wpfPath = Path.Combine(projectPath, Resources.plugin_with_revision_path);

                var text = await this.fileService.ReadTextAsync(wpfPath);
                text = this.SetDeviceName(ixDevice, text);
                text = this.SetDeviceResolution(ixDevice, text);
                await this.fileService.WriteTextAsync(wpfPath, text);

                var frConfigPath = Path.Combine(projectPath, Resources.frconfig_path);

                var frText = await this.fileService.ReadTextAsync(frConfigPath);

                // A leading U+FEFF read into the text is dropped so it is not written back as a
                // character of the content.
                if (frText.StartsWith("\uFEFF"))
                {
                    frText = frText.Substring(1);
                }

                frText = this.SetFrConfigResolution(ixDevice, frText);
                // The file is rewritten even when no pattern matched.
                await this.fileService.WriteTextAsync(frConfigPath, frText);
            });
        }

        private string SetDeviceResolution(IIxDevice ixDevice, string text)
        {
            var resolutionReplace = string.Format(Resources.device_resolution_string_replace, ixDevice.Resolution.Width, ixDevice.Resolution.Height);

            // Regex.Replace changes every match and leaves the text unchanged when none is found,
            // without error.
            text = Regex.Replace(text, Resources.device_resolution_replace_with, resolutionReplace);

            return text;
        }

        private string SetDeviceName(IIxDevice ixDevice, string text)
        {
            var newName = string.Format(Resources.device_name_new, ixDevice.Name);

            text = Regex.Replace(text, Resources.device_name_replace_with, newName);

            return text;
        }

        private string SetFrConfigResolution(IIxDevice ixDevice, string text)
        {
            // The resolution and the screen size entries get the same width and height.
            var resolutionReplace = string.Format(Resources.frconfig_resolution_string_replace, ixDevice.Resolution.Width, ixDevice.Resolution.Height);

            var screenSizeReplace = string.Format(Resources.frconfig_screen_size_string_replace, ixDevice.Resolution.Width, ixDevice.Resolution.Height);

            text = Regex.Replace(text, Resources.frconfig_resolution_replace_with, resolutionReplace);

            text = Regex.Replace(text, Resources.frconfig_screen_size_replace_with, screenSizeReplace);

            return text;
        }
    }
}
