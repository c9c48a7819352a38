/*
 * Declares serialization to and from streams and file paths, in synchronous and task-returning
 * forms, both generically and by runtime type.
 */
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Serialization
{
    public interface IExtraTypesImportingSerializationService
    {
        void Serialize<T>(Stream stream, T value);

        void Serialize(System.Type type, Stream stream, object value);

        Task SerializeAsync<T>(Stream stream, T value);
        void Serialize<T>(string filePath, T value);
        Task SerializeAsync<T>(string filePath, T value);

        T Deserialize<T>(Stream stream);

        /// <summary>
        /// Here the string is the serialized text itself, whereas in the generic string overloads
        /// it is a file path.
        /// </summary>
        object Deserialize(System.Type type, string text);

        object Deserialize(System.Type type, Stream stream);

        Task<T> DeserializeAsync<T>(Stream stream);
        T Deserialize<T>(string filePath);
        Task<T> DeserializeAsync<T>(string filePath);
    }
}
