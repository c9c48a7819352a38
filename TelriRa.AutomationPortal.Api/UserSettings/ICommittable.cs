/*
 * Declares an object exposing a single parameterless Commit method.
 */
namespace TelriRa.AutomationPortal.Api.UserSettings
{
    public interface ICommittable
    {
        void Commit();
    }
}
