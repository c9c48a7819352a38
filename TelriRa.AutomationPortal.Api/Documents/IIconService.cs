using System.Windows.Media;

namespace TelriRa.AutomationPortal.Api.Documents
{
    /// <summary>
    /// Gives the shell icon registered for a file extension.
    /// </summary>
    public interface IIconService
    {
        /// <summary>
        /// ShellIconSize chooses between the shell's small and large icon for the extension.
        /// </summary>
        ImageSource GetIconForFileExtension(string extension, ShellIconSize iconSize);
    }
}
