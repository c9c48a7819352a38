/*
 * Launches the external tool as a startable exported through MEF both as IStartable and as
 * ICoDeSysStartable, and the scan provider uses the latter to reach it. StartInternal wraps
 * InternalStartInternal. That method runs a setup helper, checks the executable path from user
 * settings, picks and validates a profile, creates a temporary profile and starts the process.
 * Missing-tool and Win32 failures are logged and give a null process, while profile failures
 * propagate.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Common.Application;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Profiles;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  [Export(typeof(IStartable))]
  [Export(typeof(ICoDeSysStartable))]
  public class CoDeSysStarter : StartableBase, ICoDeSysStartable
  {
    private readonly IUserSettings _userSettings;
    private readonly ILoggerFacade _loggerFacade;
    private readonly IProcessService _processService;
    private readonly ICodesysProfileService _codesysProfileService;
    private readonly IMessageService _messageService;

    [ImportingConstructor]
    public CoDeSysStarter(IUserSettings userSettings, ILoggerFacade loggerFacade, IApplication application, IProcessService processService, IRegistryService registryService, ICodesysProfileService codesysProfileService, IMessageService messageService)
      : base(loggerFacade, application)
    {
      _userSettings = userSettings;
      _processService = processService;
      _codesysProfileService = codesysProfileService;
      _loggerFacade = loggerFacade;
      _messageService = messageService;
    }


    public override string BrandedName => CoDeSysDeviceTypePlugin.Brand.PluginBrandTexts.CoDeSysProductName;

    protected override bool StartAutomatically => true;

    /// <summary>
    /// Only two exception types are caught. A missing executable is logged and shown to the user as
    /// a message, while a Win32Exception is only logged together with the path. Both cases return
    /// null.
    /// </summary>
    protected override IProcess StartInternal(StartOptions startOptions = StartOptions.None, string extraArguments = null)
    {
      try
      {
        return InternalStartInternal(startOptions, extraArguments);
      }
      catch (ExternalToolNotFoundException ex)
      {
        _loggerFacade.Error(ApiTexts.CouldNotOpen, ex);
        _messageService.AddMessage(BrandedName, ex.Message, LogLevel.Error);
      }
      catch (Win32Exception ex)
      {
        _loggerFacade.Error("Opening CoDeSys: " + GetCodesysPath(), ex);
      }

      return null;
    }

    private IProcess InternalStartInternal(StartOptions startOptions = StartOptions.None, string extraArguments = null)
    {
      // The setup step runs before the path check, so it runs even when the executable is missing.
      InitializeCoDeSysForPortal();
      var codesysPath = GetCodesysPath();
      if (!File.Exists(codesysPath))
      {
        throw new ExternalToolNotFoundException(string.Format(ApiTexts.MissingExternalTool, BrandedName));
      }

      // GetDefaultProfile runs on every call, even when a saved name exists, because the argument
      // is evaluated before the lookup.
      var profile = _userSettings.GetPropertyOrDefault(CoDeSysDeviceTypePlugin.Brand.UserSettings.LastCodesysProfileNameProperty,
        _codesysProfileService.GetDefaultProfile(codesysPath));
      if (string.IsNullOrEmpty(profile))
      {
        throw new FileNotFoundException("Default profile could not be determined.");
      }

      var profiles = _codesysProfileService.GetProfiles(codesysPath);
      // A saved name that is not in the profile list stops the start with a general Exception
      // rather than falling back to the default.
      if (!profiles.Contains(profile))
      {
        throw new Exception(@"The default profile """ + profile + @""" could not be found.");
      }

      // This must happen before launch, because the arguments point the process at WarpProfile,
      // not at the chosen profile.
      _codesysProfileService.CreateTemporaryProfile(codesysPath, profile);

      var arguments = "--noUI --profile=\"" + _codesysProfileService.WarpProfile + "\" -ini=\"%LocalAppData%\\3S Software\\CODESYS\\U_Profiles.ini\"";
      if (!string.IsNullOrWhiteSpace(extraArguments))
      {
        // Extra arguments are appended as given, so "a.project" yields "... -project=a.project".
        arguments = arguments + " -project=" + extraArguments;
      }

      var psInfo = new System.Diagnostics.ProcessStartInfo(codesysPath, arguments);
      var process = _processService.Start(psInfo);

      // With AutoMinimize set, window hooks are attached by the new process id.
      if ((startOptions & StartOptions.AutoMinimize) != 0)
      {
        new CoDeSysWinEventHooks((uint)process.Id, "Portal");
      }

      return process;
    }

    private void InitializeCoDeSysForPortal()
    {
      var psInfo = new System.Diagnostics.ProcessStartInfo
      {
        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelriRa", "Tools"),
        Arguments = @"""" + GetCodesysPath() + @"""",
        UseShellExecute = false
      };
      // The helper runs only if a file exists at that path, and the start blocks until the helper
      // exits.
      if (File.Exists(psInfo.FileName))
      {
        _processService.Start(psInfo).WaitForExit();
      }
    }

    private string GetCodesysPath()
    {
      return _userSettings.GetPropertyOrDefault(CoDeSysDeviceTypePlugin.Brand.UserSettings.CoDeSysPathProperty, CoDeSysExternalTool.DefaultCodesysPath);
    }
  }
}
