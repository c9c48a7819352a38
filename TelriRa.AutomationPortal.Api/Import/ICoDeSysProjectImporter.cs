namespace TelriRa.AutomationPortal.Api.Import
{
    /// <summary>
    /// The importer of CODESYS projects, which other device plug-ins reuse.
    /// </summary>
    public interface ICoDeSysProjectImporter : IExternalProjectImporter
    {
    }
}
