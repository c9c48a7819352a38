namespace TelriRa.AutomationPortal.Api.IO
{
    /// <summary>
    /// Handed to IProjectFileOwner.SaveProjectFiles so owners can copy their files into the
    /// project.
    /// </summary>
    public interface IProjectFileService
    {
        /// <summary>
        /// Copies a file into a subfolder of the open project's folder and returns the copy's absolute path.
        /// </summary>
        string CopyFileToProjectFolder(string filePath, string subfolder);
    }
}
