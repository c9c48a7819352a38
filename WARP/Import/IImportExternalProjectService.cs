/*
 * Declares importing a copy of a portal object's external project, with a check whether that
 * import is possible.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Import
{
    public interface IImportExternalProjectService
    {
        void ImportCopy(IPortalObject portalObject);

        bool CanImportProject(IPortalObject portalObject);
    }
}
