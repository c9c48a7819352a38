/*
 * Wraps ISerializationService so that every call passes the same extra types, which are collected
 * once from all IExtraTypesProvider exports imported by MEF. Each public method checks its stream,
 * path, type or text argument and forwards to the matching overload of the wrapped service. Any
 * SerializationException is rethrown as a new one that carries a hint about missing extra types
 * and keeps the original as inner exception. Exceptions of other types pass through unchanged.
 */
namespace TelriRa.PackageBuilder.Serialization {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
	using System.IO;
    using System.Linq;
	using System.Runtime.Serialization;
    using System.Threading.Tasks;

	using TelriRa.CommonSystemServices.Assertion;

	using Package;
	
	
	/// <summary>
	/// Exported to MEF under IExtraTypesImportingSerializationService.
	/// </summary>
	[Export(typeof(IExtraTypesImportingSerializationService))]
    internal class ExtraTypesImportingSerializationService : IExtraTypesImportingSerializationService {
		private readonly ISerializationService m_SerializationService;
		/// <summary>
		/// Built once in the constructor, so the same array, in the same order, is passed on every
		/// call.
		/// </summary>
		private readonly Type[] m_ExtraTypes;
	    
	    [ImportingConstructorAttribute]
	    public ExtraTypesImportingSerializationService(ISerializationService serializationService, [ImportMany] IEnumerable<IExtraTypesProvider> extraTypesProviders) {
			m_SerializationService = serializationService;
		    m_ExtraTypes = extraTypesProviders
			    .SelectMany(provider => provider.ExtraTypes)
			    .Distinct()
			    .ToArray();
	    }

	    public void Serialize<T>(Stream stream, T value) {
		    // Only the stream is checked; a null value is forwarded to the wrapped service.
		    Assert.IsNotNull(stream, "The value cannot be null");

		    try {
				m_SerializationService.Serialize(stream, value, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

		public async Task SerializeAsync<T>(Stream stream, T value) {
			Assert.IsNotNull(stream, "The value cannot be null");

		    try {
				// ConfigureAwait(false) resumes off the caller's context, and the catch still sees
				// exceptions raised by the awaited task.
				await m_SerializationService.SerializeAsync(stream, value, m_ExtraTypes).ConfigureAwait(false);
			} catch (SerializationException exception) {
				throw CreateSerializationException(exception);
			}
		}
		
	    public void Serialize<T>(string filePath, T value) {
		    Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

		    try {
				m_SerializationService.Serialize(filePath, value, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

	    /// <summary>
	    /// Non-generic overload for callers that know the type only at run time; it checks the type
	    /// as well as the stream.
	    /// </summary>
	    public void Serialize(Type type, Stream stream, object value) {
		    Assert.IsNotNull(type, "The value cannot be null");
		    Assert.IsNotNull(stream, "The value cannot be null");

		    try {
				m_SerializationService.Serialize(type, stream, value, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

		public async Task SerializeAsync<T>(string filePath, T value) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

		    try {
				await m_SerializationService.SerializeAsync(filePath, value, m_ExtraTypes).ConfigureAwait(false);
			} catch (SerializationException exception) {
				throw CreateSerializationException(exception);
			}
		}

	    public T Deserialize<T>(Stream stream) {
		    Assert.IsNotNull(stream, "The value cannot be null");

		    try {
				return m_SerializationService.Deserialize<T>(stream, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

        public object Deserialize(Type type, string text) {
            Assert.IsNotNull(type, "The value cannot be null");
            // Text is checked only for null, so an empty string is forwarded.
            Assert.IsNotNull(text, "The value cannot be null");

            try {
                return m_SerializationService.Deserialize(type, text, m_ExtraTypes);
            } catch (SerializationException exception) {
                throw CreateSerializationException(exception);
            }
        }

	    public object Deserialize(Type type, Stream stream) {
		    Assert.IsNotNull(type, "The value cannot be null");
		    Assert.IsNotNull(stream, "The value cannot be null");

		    try {
			    return m_SerializationService.Deserialize(type, stream, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

	    public async Task<T> DeserializeAsync<T>(Stream stream) {
			Assert.IsNotNull(stream, "The value cannot be null");

		    try {
				return await m_SerializationService.DeserializeAsync<T>(stream, m_ExtraTypes).ConfigureAwait(false);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
	    }

		public T Deserialize<T>(string filePath) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

		    try {
				return m_SerializationService.Deserialize<T>(filePath, m_ExtraTypes);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
		}

		public async Task<T> DeserializeAsync<T>(string filePath) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

		    try {
				return await m_SerializationService.DeserializeAsync<T>(filePath, m_ExtraTypes).ConfigureAwait(false);
		    } catch (SerializationException exception) {
			    throw CreateSerializationException(exception);
		    }
		}

	    /// <summary>
	    /// Used by every catch block. The new exception keeps the original as InnerException, so
	    /// the failing type stays visible there.
	    /// </summary>
	    private SerializationException CreateSerializationException(Exception innerException) {
		    return new SerializationException("Error occurred when serializing or deserializing. A probable reason is that the type isn't recognized by the serializer. Does there exists a implementation of IExtraTypesProvider that provides the type specified by the inner exception?", innerException);
	    }
    }
}
