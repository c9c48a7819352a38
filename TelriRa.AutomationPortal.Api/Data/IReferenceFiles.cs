/*
 * Exposes a read-only sequence of referenced file names as strings.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IReferenceFiles
    {
        IEnumerable<string> ReferencedFiles { get; }
    }
}
