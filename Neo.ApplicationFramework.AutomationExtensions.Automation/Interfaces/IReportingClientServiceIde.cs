/*
 * Extends the root-component lookup with creating a report from a name and a template file path.
 */
using Neo.ApplicationFramework.Interfaces.Reporting;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Interfaces
{
    public interface IReportingClientServiceIde : IClientServiceIde
    {
        IReport AddReport(string name, string rapportTemplateFilePath);
    }
}
