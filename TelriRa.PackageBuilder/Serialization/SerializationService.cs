/*
 * Serializes and deserializes objects as XML using XmlSerializer instances from a per-instance
 * XmlSerializerCache, keyed by the target type plus any extra types. File-path overloads open a
 * stream through IFileService and delegate to the stream overloads; when writing, they create the
 * target directory first. The string overload wraps the text's UTF-8 bytes in a MemoryStream.
 * Async overloads run the synchronous version on the thread pool. An InvalidOperationException
 * from XmlSerializer is converted to a SerializationException naming the value, stream or type.
 */
namespace TelriRa.PackageBuilder.Serialization {
    using System;
	using System.Collections.Concurrent;
	using System.ComponentModel.Composition;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Text;
	using System.Threading.Tasks;
	using System.Xml.Serialization;
	
	using TelriRa.CommonSystemServices.Assertion;
	using TelriRa.CommonSystemServices.IO;

	using Package;
	using PackageModel;
	
	[Export(typeof(ISerializationService))]
    public class SerializationService : ISerializationService {
		private readonly IDirectoryService m_DirectoryService;
		private readonly IFileService m_FileService;
		/// <summary>
		/// Created here rather than imported, so each SerializationService instance has its own
		/// cache.
		/// </summary>
		private readonly XmlSerializerCache m_Cache;

        [ImportingConstructor]
		public SerializationService(IDirectoryService directoryService, IFileService fileService) {
			m_DirectoryService = directoryService;
			m_FileService = fileService;
			m_Cache = new XmlSerializerCache();
		}

		public async Task SerializeAsync<T>(Stream stream, T value, Type[] extraTypes) {
			Assert.IsNotNull(stream, "The value cannot be null");

			// Task.Run moves the blocking XmlSerializer write onto the thread pool, so the stream
			// must stay open until the task completes.
			await Task.Run(() => Serialize(stream, value, extraTypes)).ConfigureAwait(false);
		}

		public void Serialize<T>(Stream stream, T value, Type[] extraTypes) {
			Assert.IsNotNull(stream, "The value cannot be null");

			try {
				// XmlSerializer reports failures, such as a derived type missing from extraTypes,
				// with InvalidOperationException.
				GetSerializer<T>(extraTypes).Serialize(stream, value);
			} catch (InvalidOperationException exception) {
				throw new SerializationException(string.Format("Unable to serialize '{0}' to stream '{1}'", value, stream), exception);
			}
		}
		
		public void Serialize(Type type, Stream stream, object value, Type[] extraTypes) {
			Assert.IsNotNull(stream, "The value cannot be null");

			try {
				GetSerializer(type, extraTypes).Serialize(stream, value);
			} catch (InvalidOperationException exception) {
				throw new SerializationException(string.Format("Unable to serialize '{0}' to stream '{1}'", value, stream), exception);
			}
		}
		
		public Task SerializeAsync<T>(string filePath, T value, Type[] extraTypes) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");
			
			return Task.Run(() => Serialize(filePath, value, extraTypes));
		}
		
		public void Serialize<T>(string filePath, T value, Type[] extraTypes) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

			// The parent directory is created first, so FileMode.Create only has to create or
			// truncate the file itself.
			var directoryPath = Path.GetDirectoryName(filePath);
			CreateDirectoryIfNotExisting(directoryPath);

			using (var stream = m_FileService.GetFileStream(filePath, FileMode.Create)) {
				Serialize(stream, value, extraTypes);
			}
		}
		
		public Task<T> DeserializeAsync<T>(Stream stream, Type[] extraTypes) {
			Assert.IsNotNull(stream, "The value cannot be null");
			
			return Task.Run(() => Deserialize<T>(stream, extraTypes));
		}
		
		public T Deserialize<T>(Stream stream, Type[] extraTypes) {
			Assert.IsNotNull(stream, "The value cannot be null");

			try {
				// The cast to T holds because the serializer was built for typeof(T); the stream
				// is read from its current position.
				return (T) GetSerializer<T>(extraTypes).Deserialize(stream);
			} catch (InvalidOperationException exception) {
				throw new SerializationException(string.Format("Unable to deserialize {0}", stream), exception);
			}
		}
		
		public Task<T> DeserializeAsync<T>(string filePath, Type[] extraTypes) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");
			
			return Task.Run(() => Deserialize<T>(filePath, extraTypes));
		}

        public object Deserialize(Type type, string text, Type[] extraTypes = null) {
            // Text is encoded as UTF-8 before parsing, and the temporary stream is disposed after
            // deserialization, including when it throws.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text))) {
                return Deserialize(type, stream, extraTypes);
            }
        }
        
        public object Deserialize(Type type, Stream stream, Type[] extraTypes = null) {
            Assert.IsNotNull(type, "The value cannot be null");
            Assert.IsNotNull(stream, "The value cannot be null");
			
			try {
				// A null extraTypes from the optional parameter reaches the cache, which keys it
				// the same as an empty array.
				return GetSerializer(type, extraTypes).Deserialize(stream);
			} catch (InvalidOperationException exception) {
				throw new SerializationException(string.Format("Unable to deserialize {0}", type), exception);
			}
		}
		
        public T Deserialize<T>(string filePath, Type[] extraTypes) {
			Assert.IsNotNullOrWhiteSpace(filePath, "The value cannot be null or a whitespace string");

			// The file stream is disposed once Deserialize<T> returns or throws.
			using (var stream = m_FileService.GetFileStream(filePath, FileMode.Open)) {
				return Deserialize<T>(stream, extraTypes);
			}
		}

        private XmlSerializer GetSerializer<T>(Type[] extraTypes) {
			ValidateTypeIsSerializable(typeof(T));

            return m_Cache.Get<T>(extraTypes);
        }

		private XmlSerializer GetSerializer(Type type, Type[] extraTypes) {
			ValidateTypeIsSerializable(type);

            return m_Cache.Get(type, extraTypes);
		}

		/// <summary>
		/// Only arrays whose element type is an interface are rejected, for example IFoo[]. A plain
		/// interface type or List&lt;IFoo&gt; passes on to XmlSerializer.
		/// </summary>
		private static void ValidateTypeIsSerializable(Type type) {
			if(type.IsArray) {
				if(type.GetElementType()?.IsInterface == true) {
					throw new ArgumentException("Array element type cannot be an interface when serializing/deserializing.");
				}
			}
		}
		
		private void CreateDirectoryIfNotExisting(string directoryPath) {
			if(!m_DirectoryService.Exists(directoryPath)) {
				m_DirectoryService.Create(directoryPath);
			}
		}
	}
}
