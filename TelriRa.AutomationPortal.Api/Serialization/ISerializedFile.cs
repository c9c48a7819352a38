/*
 * Describes a named, prioritized file that saves its content to, and loads it from, a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Serialization
{
    public interface ISerializedFile
    {
        string FileName { get; }

        int Priority { get; }

        Task SaveAsync(Stream stream);

        Task LoadAsync(Stream stream);
    }
}
