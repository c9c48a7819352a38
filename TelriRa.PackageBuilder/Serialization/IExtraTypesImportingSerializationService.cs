/*
 * Serializes and deserializes objects through streams or files, in synchronous and asynchronous
 * forms, with generic variants and variants that take a runtime Type. PackageBuilder uses the
 * file-path variants for package info.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.PackageBuilder.Serialization
{
    public interface IExtraTypesImportingSerializationService
    {
        #region Serialize

        void Serialize<T>(Stream stream, T value);

        void Serialize(Type type, Stream stream, object value);

        Task SerializeAsync<T>(Stream stream, T value);

        void Serialize<T>(string filePath, T value);

        Task SerializeAsync<T>(string filePath, T value);

        #endregion

        #region Deserialize

        T Deserialize<T>(Stream stream);

        object Deserialize(Type type, string text);

        object Deserialize(Type type, Stream stream);

        Task<T> DeserializeAsync<T>(Stream stream);

        T Deserialize<T>(string filePath);

        Task<T> DeserializeAsync<T>(string filePath);

        #endregion
    }
}
