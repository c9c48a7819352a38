using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// A portal object that keeps files in sub folders of the project.
    /// </summary>
    public interface IHaveFilePaths
    {
        IEnumerable<string> FilePaths { get; }

        bool DeleteSubfolders { get; set; }
    }
}
