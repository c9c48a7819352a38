/*
 * Starts the external BCSTools program as an MEF-exported startable tool that starts
 * automatically. StartInternal rejects extra arguments and calls RunBcsTool. RunBcsTool checks
 * that the executable exists, resolves the profile, creates a temporary profile, runs
 * InstallUtil.exe to completion and only then launches BCSTools. A missing executable is logged,
 * reported as a message and gives a null process, while profile errors reach the caller. The path
 * and profile come from the user setting keys that the settings view model writes.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BcsToolsDeviceTypePlugin.Brand;
using TelriRa.BcsToolsDeviceTypePlugin.Profiles;
using TelriRa.BcsToolsDeviceTypePlugin.ViewModels;
using TelriRa.Common.Application;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IStartable))]
    [Export(typeof(IBCSToolsStartable))]
    public class BcsToolsStarter : StartableBase, IBCSToolsStartable
    {
        private readonly IProcessService _processService;
        private readonly ILoggerFacade _loggerFacade;
        private readonly IBcsToolsProfileService _bcsToolsProfileService;
        private readonly IUserSettings _userSettings;
        private readonly IMessageService _messageService;

        [ImportingConstructor]
        public BcsToolsStarter(IProcessService processService, ILoggerFacade loggerFacade,
                               IApplication application, IBcsToolsProfileService bcsToolsProfileService,
                               IUserSettings userSettings, IMessageService messageService) : base(loggerFacade,
                                                                                                  application)
        {
            _processService = processService;
            _userSettings = userSettings;
            _messageService = messageService;
            _loggerFacade = loggerFacade;
            _bcsToolsProfileService = bcsToolsProfileService;
        }

        public override string BrandedName => PluginBrandTexts.BcsProductName;

        protected override bool StartAutomatically => true;

        protected override IProcess StartInternal(StartOptions startOptions, string extraArguments)
        {
            IProcess process = null;

            // Any argument that is not null, empty or whitespace is refused before anything is
            // started.
            if (!string.IsNullOrWhiteSpace(extraArguments))
                throw new ArgumentException("Invalid url provided!", nameof(extraArguments));

            try
            {
                process = RunBcsTool();
            }
            catch (ExternalToolNotFoundException e)
            {
                // Only a missing executable is handled here; the profile exceptions thrown by
                // RunBcsTool are not caught and propagate to the caller.
                _loggerFacade.Error(ApiTexts.CouldNotOpen, e, "BCSTools", "Starting BCSTools");
                _messageService.AddMessage("Error starting BCSTools: ", $"{e.Message}",
                                           LogLevel.Error);
                process = null;
            }

            return process;
        }

        private IProcess RunBcsTool()
        {
            // Thrown before any setting or profile lookup, so StartInternal can turn it into a
            // logged error message.
            if (!File.Exists(BcsToolsPath))
                throw new ExternalToolNotFoundException(string.Format(ApiTexts.MissingExternalTool, BrandedName));

            // Lets get the profile the user wants to start this project in. If this is not set we pick the first profile we find.
            var profile = _userSettings.GetPropertyOrDefault("BcsToolsProfile",
                                                             _bcsToolsProfileService.GetProfiles(BcsToolsPath)
                                                                                    .FirstOrDefault());

            // Null or empty when no profile is saved and GetProfiles returns no profiles, because
            // FirstOrDefault then yields null.
            if (string.IsNullOrEmpty(profile))
                throw new FileNotFoundException("No valid profiles exists for BCSTools.");

            // A saved profile that no longer appears in the list for the current path is refused
            // rather than handed to BCSTools.
            if (!_bcsToolsProfileService.GetProfiles(BcsToolsPath).Contains(profile))
                throw new Exception("Profile: [" + profile + "] does not exist in BCSTools.");

            // Runs before the arguments are built from WarpProfile and before InstallUtil is given
            // it.
            _bcsToolsProfileService.CreateTemporaryProfile(BcsToolsPath, profile);

            // ReSharper disable StringLiteralTypo - false positives on "silentmode", "updatefirmware", etc.
            var commandLineArgs = $"-silentmode -setuserprofile \"{_bcsToolsProfileService.WarpProfile}\"";

            // InstallLibraries blocks until InstallUtil exits, so BCSTools is launched only after
            // that step finishes.
            InstallLibraries();

            var psi = new ProcessStartInfo(BcsToolsPath) {Arguments = commandLineArgs};
            return _processService.Start(psi);
        }

        private void InstallLibraries()
        {
            var psi = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.SystemDirectory, "InstallUtil.exe"),
                Arguments = $" /ProfileInputFile=\"{_bcsToolsProfileService.WarpProfile}\" /AcceptEula /IncludeLibraries /UpdateFirmware",
                // ReSharper restore StringLiteralTypo
                UseShellExecute = false
            };

            // WaitForExit holds the calling thread until InstallUtil finishes, which is what makes
            // the launch in RunBcsTool wait on it.
            _processService.Start(psi).WaitForExit();
        }

        /// <summary>
        /// Read from user settings on every access, so a path committed by the settings view model
        /// applies to the next start; the default is used when none is saved.
        /// </summary>
        private string BcsToolsPath => _userSettings.GetPropertyOrDefault("BcsToolsPath",
                                                                          BcsToolsExternalTool.DefaultBcsToolsPath);
    }
}
