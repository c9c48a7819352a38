/*
 * Launches the IX developer tool as a MEF-exported startable that runs automatically.
 * StartInternal calls StartIx and turns a Win32Exception or ExternalToolNotFoundException into a
 * logged error and a null process. StartIx sets a minimum window size and builds the argument
 * text. It then checks that the executable exists and compiles when the GAP executables fail the
 * version check. Finally it starts the process and, unless DoNotRestartIfAlreadyRunning is set,
 * attaches window-event hooks. The executable path is fetched from the external tool provider
 * through FindIxExe on every use rather than kept in a field.
 */
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Application;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Brand;
using TelriRa.IxDeviceTypePlugin.Extension;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Api = TelriRa.IxDeviceTypePlugin.Api;
using Resources = TelriRa.AutomationPortal.Api.ApiTexts;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// This class can be used to start Ix Developer.
    /// </summary>
    [Export(typeof(IStartable))]
    [Export(typeof(IIxStartable))]
    public class IxDeveloperStarter : StartableBase, IIxStartable
    {
        private readonly ILoggerFacade logger;
        private readonly IProcessService processService;
        private readonly IMessageService messageService;
        private readonly ISetIxWindowSizeSettings ixWindowSizeSettings;
        private readonly ICompileIxExtension compileIxExtension;
        private readonly IIxExternalToolProvider ixExternalToolProvider;

        private const string MinimumFileVersion = "2.39.0.0";

        /// <summary>
        /// Initializes a new instance of the <see cref="IxDeveloperStarter"/> class.
        /// </summary>
        /// <param name="loggerFacade">The logger.</param>
        /// <param name="application">The application.</param>
        /// <param name="ixExternalToolProvider">The external tool provider.</param>
        /// <param name="processService">The process service.</param>
        /// <param name="messageService">The message service.</param>
        /// <param name="ixWindowSizeSettings">The IX windows size settings.</param>
        /// <param name="compileIxExtension">The compile IX extension.</param>
        [ImportingConstructor]
        public IxDeveloperStarter(
            ILoggerFacade loggerFacade,
            IApplication application,
            IIxExternalToolProvider ixExternalToolProvider,
            IProcessService processService,
            IMessageService messageService,
            ISetIxWindowSizeSettings ixWindowSizeSettings,
            ICompileIxExtension compileIxExtension)
            : base(loggerFacade, application)
        {
            this.logger = loggerFacade;
            this.compileIxExtension = compileIxExtension;
            this.ixExternalToolProvider = ixExternalToolProvider;

            this.processService = processService;
            this.messageService = messageService;
            this.ixWindowSizeSettings = ixWindowSizeSettings;
        }
        /// <inheritdoc/>
        public override string BrandedName => PluginBrandTexts.IxDeveloperName;

        /// <inheritdoc/>
        protected override bool StartAutomatically => true;

        /// <inheritdoc/>
        protected override IProcess StartInternal(StartOptions startOptions, string extraArguments)
        {
            IProcess process = null;
            try
            {
                process = StartIx(startOptions, extraArguments);
            }
            catch (Win32Exception ne)
            {
                // Launch failures are logged with the resolved executable path, and null is
                // returned, so callers must cope with no process.
                string info = string.Format(Resources.UnableToStartApplication, PluginBrandTexts.IxDeveloperName, FindIxExe());

                logger.Error(info, ne, Resources.UnableToStartApplicationCaption, Resources.UnableToStartApplicationCaption);

                return null;
            }
            catch (ExternalToolNotFoundException ene)
            {
                // A missing tool is logged and also added as an error to the message service.
                logger.Error(Resources.CouldNotOpen, ene, Resources.UnableToStartApplicationCaption, Resources.UnableToStartApplicationCaption);
                messageService.AddMessage(Resources.ProblemWithIXMessage, ene.Message, LogLevel.Error);
                return null;
            }
            // A VersionMismatchException from CompileIx is not caught above and propagates to the
            // caller.
            return process;
        }

        private IProcess StartIx(StartOptions startOptions, string extraArguments)
        {
            var windowSizeSettings = ixWindowSizeSettings;
            const int defaultWidth = 400;
            const int defaultHeight = 300;

            // The minimum window size is set to 400 by 300 before each launch.
            windowSizeSettings.SetMinWindowSize(defaultWidth, defaultHeight);

            // Base argument text, formatted with an empty string as its single argument.
            string info = string.Format(Properties.Resources.InformationForIx, string.Empty);

            // The flag is named for unsaved changes but is DoNotRestartIfAlreadyRunning; when that
            // bit is absent, the unsaved-changes text is prefixed here and hooks are attached
            // after start.
            const StartOptions ChangesUnsaved = StartOptions.DoNotRestartIfAlreadyRunning;
            if ((startOptions & ChangesUnsaved) == 0)
            {
                info = Resources.UnsavedChangesMessage + info;
            }

            // Extra arguments are appended only when they contain non-whitespace text.
            if (!string.IsNullOrWhiteSpace(extraArguments))
            {
                info = info + Resources.ArgumentsMessage + extraArguments;
            }

            // This check runs first because the version check and CompileIx both read the
            // executable's file version.
            if (!File.Exists(FindIxExe()))
            {
                throw new ExternalToolNotFoundException(
                    string.Format(Resources.MissingExternalTool, BrandedName));
            }

            // Compilation is attempted at most once per launch, only when the GAP executables fail
            // the version check.
            if (!IsIxBestRunningVersion())
            {
                CompileIx();
            }

            // If the check still fails after compiling, only a warning is added and the tool is
            // started anyway.
            if (!IsIxBestRunningVersion())
            {
                messageService.AddMessage(Properties.Resources.BuildFailed, Properties.Resources.CouldNotCompileIxDeveloper, LogLevel.Warning);
            }

            var processStartInfo = new ProcessStartInfo(FindIxExe(), info);
            var process = processService.Start(processStartInfo);

            if ((startOptions & ChangesUnsaved) == 0)
            {
                // The hooks get the started process id, cast to uint, and the unsaved-changes
                // text.
                new IxWinEventHooks((uint)process.Id, Properties.Resources.UnsavedChanges);
            }

            return process;
        }

        private bool IsIxBestRunningVersion()
        {
            // The GAP folder is expected directly beside the tool executable.
            var startupPath = Path.Combine(Path.GetDirectoryName(FindIxExe()), "GAP");
            var versionInfoCurrentOfPortal = FileVersionInfo.GetVersionInfo(FindIxExe()).FileVersion;
            var paths = new string[]
            {
                Path.Combine(startupPath, "GAP.exe"),
                Path.Combine(startupPath, @"Shell Config\GAP.exe"),
            };
            var pathToCheck = 0;
            while (pathToCheck < paths.Length)
            {
                var pathUsed = paths[pathToCheck];
                if (!File.Exists(pathUsed))
                {
                    return false;
                }

                var versionInfoCurrentOfGAP = FileVersionInfo.GetVersionInfo(pathUsed);
                if (!Assembly.GetExecutingAssembly().GetName().Version!.ToString().Equals(versionInfoCurrentOfGAP.FileVersion))
                {
                    return false;
                }

                // The GAP Comments field carries the tool version it was built against.
                if (!versionInfoCurrentOfGAP.Comments.Equals(versionInfoCurrentOfPortal))
                {
                    return false;
                }

                pathToCheck += 1;
            }

            return true;
        }

        private void CompileIx()
        {
            string pluginVersion = FileVersionInfo.GetVersionInfo(FindIxExe()).FileVersion;

            var version = pluginVersion;

            // Both strings are parsed as System.Version, so the comparison is numeric per
            // component rather than by text.
            if (new Version(version) < new Version(MinimumFileVersion))
            {
                throw new VersionMismatchException(PluginBrandTexts.WrongIxVersionMessage);
            }

            var startupPath = Path.GetDirectoryName(FindIxExe());
            // The Packages.config path beside the executable is passed to Compile with the
            // directory and the tool version.
            string integrationPackagesPackageDirectoryPath = Path.Combine(startupPath!, "Packages.config");

            compileIxExtension.Compile(startupPath!, integrationPackagesPackageDirectoryPath, version);
        }

        private string FindIxExe()
        {
            // The provider is asked with a null first argument and the StartIxFromPlugin flag, and
            // only IxPath is used from its result.
            var args = new ExternalToolArgs() { Args = new string[] { ArgsIn.StartIxFromPlugin } };
#pragma warning disable CA1416
            return ixExternalToolProvider.Provide(null, args).IxPath;
#pragma warning restore CA1416
        }
    }
}
