/*
 * Declares the same eleven serialization operations as the extra-types-importing interface, but
 * every call also takes an optional array of extra types that defaults to null.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Serialization
{
    public interface ISerializationService
    {
        void Serialize<T>(Stream stream, T value, Type[] extraTypes = null);

        void Serialize(System.Type type, Stream stream, object value, Type[] extraTypes = null);

        Task SerializeAsync<T>(Stream stream, T value, Type[] extraTypes = null);

        void Serialize<T>(string filePath, T value, Type[] extraTypes = null);

        Task SerializeAsync<T>(string filePath, T value, Type[] extraTypes = null);

        T Deserialize<T>(Stream stream, Type[] extraTypes = null);

        Task<T> DeserializeAsync<T>(Stream stream, Type[] extraTypes = null);

        T Deserialize<T>(string filePath, Type[] extraTypes = null);

        Task<T> DeserializeAsync<T>(string filePath, Type[] extraTypes = null);

        /// <summary>
        /// Here the string is the serialized text itself, not a file path as in the generic string
        /// overloads.
        /// </summary>
        object Deserialize(Type type, string text, Type[] extraTypes = null);

        object Deserialize(Type type, Stream stream, Type[] extraTypes = null);
    }
}
