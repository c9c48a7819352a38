/*
 * Declares a check of whether a target, given by name, is supported.
 */
namespace TelriRa.AutomationPortal.Api.Target
{
    public interface ITargetSupport
    {
        bool SupportsTarget(string targetName);
    }
}
