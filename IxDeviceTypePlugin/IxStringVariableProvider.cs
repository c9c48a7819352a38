/*
 * Expands the %COMMAND_IX_FULLY_QUALIFIED_FILE_PATH% placeholder in command templates to an
 * absolute file path, built from the current project path and the FilePath of an iX buildable
 * context object.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Text.RegularExpressions;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.StringTemplate;
using TelriRa.IxDeviceTypePlugin.Api;

namespace TelriRa.IxDeviceTypePlugin
{
    [Export(typeof(IStringVariableProvider))]
    public class IxStringVariableProvider : IStringVariableProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;

        [ImportingConstructor]
        public IxStringVariableProvider(IProjectPropertiesService projectPropertiesService)
        {
            this.projectPropertiesService = projectPropertiesService;
        }

        public string ExpandVariables(string template, object context)
        {
            var objectWithFilePath = context as IIxBuildable;
            // Any context that is not IIxBuildable, null included, gets the template back
            // unchanged.
            if (objectWithFilePath == null)
            {
                return template;
            }

            var absoluteFilePath = Path.Combine(projectPropertiesService.ProjectPath, objectWithFilePath.FilePath);

            // Matching ignores case, and the evaluator returns the path literally, so a $ in the
            // path is not read as a substitution pattern.
            return Regex.Replace(template, "%COMMAND_IX_FULLY_QUALIFIED_FILE_PATH%", match => absoluteFilePath, RegexOptions.IgnoreCase);
        }
    }
}
