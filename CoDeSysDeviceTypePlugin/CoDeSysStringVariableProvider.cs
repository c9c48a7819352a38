/*
 * Replaces the application-file placeholder in string templates when the context is an
 * ICoDeSysBuildable. Any other context gets the template back unchanged.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Text.RegularExpressions;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.StringTemplate;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  [Export(typeof(IStringVariableProvider))]
  internal class CoDeSysStringVariableProvider : IStringVariableProvider
  {
    private readonly IProjectPropertiesService _projectPropertiesService;

    [ImportingConstructor]
    public CoDeSysStringVariableProvider(IProjectPropertiesService projectPropertiesService)
    {
      _projectPropertiesService = projectPropertiesService;
    }


    public string ExpandVariables(string template, object context)
    {
      var buildable = context as ICoDeSysBuildable;
      if (buildable == null)
      {
        return template;
      }

      // Joins the project folder and the buildable's file path, so "C:\P" and "app\main.project"
      // give "C:\P\app\main.project".
      var path = Path.Combine(_projectPropertiesService.ProjectPath, buildable.FilePath);
      // Matches "{{ApplicationFile}}" or "{{ applicationfilepath }}" in any case and with any
      // spacing, and replaces every match.
      return Regex.Replace(
          template,
          "{{\\s*ApplicationFile(Path)?\\s*}}",
          path, RegexOptions.IgnoreCase);
    }
  }
}
