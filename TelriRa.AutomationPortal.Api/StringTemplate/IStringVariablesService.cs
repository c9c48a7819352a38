/*
 * Declares template variable expansion, with and without a context object.
 */
namespace TelriRa.AutomationPortal.Api.StringTemplate
{
    public interface IStringVariablesService
    {
        string ExpandVariables(string template, object context);

        string ExpandVariables(string template);
    }
}
