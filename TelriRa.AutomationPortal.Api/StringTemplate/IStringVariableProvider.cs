/*
 * Declares expansion of the variables within a template string, given a context object.
 */
namespace TelriRa.AutomationPortal.Api.StringTemplate
{
    public interface IStringVariableProvider
    {
        string ExpandVariables(string template, object context);
    }
}
