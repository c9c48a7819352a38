/*
 * Declares a contract for writing objects to, and reading them back from, a stream or a file path,
 * with synchronous and task-based forms and an optional extra-types array on each member.
 */
namespace TelriRa.PackageBuilder.Serialization
{
    using System.IO;
    using System.Threading.Tasks;

    public interface ISerializationService
    {
        void Serialize<T>(Stream stream, T value, System.Type[] extraTypes = null);

        /// <summary>
        /// Non-generic form for when the type is known only at run time.
        /// </summary>
        void Serialize(System.Type type, Stream stream, object value, System.Type[] extraTypes = null);

        Task SerializeAsync<T>(Stream stream, T value, System.Type[] extraTypes = null);

        void Serialize<T>(string filePath, T value, System.Type[] extraTypes = null);

        Task SerializeAsync<T>(string filePath, T value, System.Type[] extraTypes = null);

        T Deserialize<T>(Stream stream, System.Type[] extraTypes = null);

        Task<T> DeserializeAsync<T>(Stream stream, System.Type[] extraTypes = null);

        T Deserialize<T>(string filePath, System.Type[] extraTypes = null);

        Task<T> DeserializeAsync<T>(string filePath, System.Type[] extraTypes = null);

        /// <summary>
        /// The only member that reads from a string of text.
        /// </summary>
        object Deserialize(System.Type type, string text, System.Type[] extraTypes = null);

        object Deserialize(System.Type type, Stream stream, System.Type[] extraTypes = null);
    }
}
