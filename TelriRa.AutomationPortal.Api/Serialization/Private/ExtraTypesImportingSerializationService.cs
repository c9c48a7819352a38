using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TelriRa.CommonSystemServices.Assertion;
using JetBrains.Annotations;


namespace TelriRa.AutomationPortal.Api.Serialization.Private
{
	/// <summary>
	/// Wraps ISerializationService. It passes every call the extra known types from all exported
	/// IExtraTypesProviders and rewraps its SerializationExceptions.
	/// </summary>
	[Export(typeof(IExtraTypesImportingSerializationService))]
    class ExtraTypesImportingSerializationService : IExtraTypesImportingSerializationService
    {
        private readonly ISerializationService mService;
		private readonly Type[] mExtraTypes;

		[ImportingConstructor]
		public ExtraTypesImportingSerializationService(ISerializationService serializationService, [ImportMany] IEnumerable<IExtraTypesProvider> extraTypesProviders)
		{
			mService = serializationService;
			// Types from all providers are merged and duplicates dropped, e.g. providers giving
			// {A, B} and {B, C} yield {A, B, C}. The array is fixed at construction, so the set of
			// types never changes afterwards.
			mExtraTypes = (extraTypesProviders.SelectMany(extraTypesProvider => extraTypesProvider.ExtraTypes)).Distinct().ToArray();
		}


		/// <summary>
		/// Serialize value to the stream.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="stream">Stream where to serialize value.</param>
		/// <param name="value">Value to serialize.</param>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		/// <exception cref="SerializationException">Can't serialize because of some error.</exception>
		public void Serialize<T>(Stream stream, T value)
		{
			Assert.IsNotNull(stream, "stream");

			// Only SerializationException is rewrapped. Other exceptions, such as I/O errors, pass
			// through unchanged.
			try
			{
				mService.Serialize(stream, value, mExtraTypes);
			}
			catch (SerializationException ex)
			{

				// The original exception is kept as InnerException, and the outer one carries only
				// a generic message.
				throw CreatePortalSerializationException(ex);
			}
		}


		/// <summary>
		/// Serialize value to the stream.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="stream">Stream where to serialize value.</param>
		/// <param name="value">Value to serialize.</param>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		/// <exception cref="SerializationException">Can't serialize because of some error.</exception>
		public async Task SerializeAsync<T>(Stream stream, T value)
		{
			Assert.IsNotNull(stream, "stream");

			try
			{
				// Awaited inside the try, so a fault of the returned task is caught and rewrapped
				// too. Returning the task without awaiting would bypass the catch.
				await mService.SerializeAsync(stream, value, mExtraTypes);
			}
			catch (SerializationException ex)
			{

				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		///  Serialize value to the file.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="filePath">File path where to serialize value.</param>
		/// <param name="value">Value to serialize.</param>
		/// <exception cref="ArgumentNullException">filePath is null or empty.</exception>
		/// <exception cref="SerializationException">Can't serialize because of some error.</exception>
        public void Serialize<T>(string filePath, T value)
        {
			// Whitespace-only paths are rejected as well, not just null or empty ones.
			Assert.IsNotNullOrWhiteSpace(filePath, "filePath");

			try
			{
				mService.Serialize(filePath, value, mExtraTypes);
			}
			catch (SerializationException ex)
			{

				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		/// Serialize value of the type to the stream.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="stream">Stream where to serialize value.</param>
		/// <param name="value">Value to serialize.</param>
		/// <exception cref="ArgumentNullException">type or stream is null.</exception>
		/// <exception cref="SerializationException">Can't serialize because of some error.</exception>
		public void Serialize(Type type, Stream stream, object value)
		{
			Assert.IsNotNull(type, "type");
			Assert.IsNotNull(stream, "stream");

			try
			{
				mService.Serialize(type, stream, value, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		///  Serialize value to the file.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="filePath">File path where to serialize value.</param>
		/// <param name="value">Value to serialize.</param>
		/// <exception cref="ArgumentNullException">filePath is null or empty.</exception>
		/// <exception cref="SerializationException">Can't serialize because of some error.</exception>
		public async Task SerializeAsync<T>(string filePath, T value)
		{
			Assert.IsNotNullOrWhiteSpace(filePath, "filePath");

			try
			{
				await mService.SerializeAsync(filePath, value, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}


		/// <summary>
		/// Deserialize value in the stream.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="stream">Stream with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
        public T Deserialize<T>(Stream stream)
        {
			Assert.IsNotNull(stream,"stream");
			
			try
			{
		        return mService.Deserialize<T>(stream, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}


		/// <summary>
		/// Deserialize value of the type in the string.
		/// </summary>
		/// <param name="type">Type of the value.</param>
		/// <param name="text">String with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">text or type is null.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
		public object Deserialize(Type type, string text)
		{
			Assert.IsNotNull(type, "type");
			// Empty text passes this check and reaches the serializer.
			Assert.IsNotNull(text, "text");
			
			try
			{
				return mService.Deserialize(type, text, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}


		/// <summary>
		/// Deserialize value of the type in the stream.
		/// </summary>
		/// <param name="type">Type of the value.</param>
		/// <param name="stream">Stream with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">stream or type is null.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
		public object Deserialize(Type type, Stream stream)
		{
			Assert.IsNotNull(type, "type");
			Assert.IsNotNull(stream, "stream");

			try
			{
				return mService.Deserialize(type, stream, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		/// Deserialize value in the stream.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="stream">Stream with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
		public async Task<T> DeserializeAsync<T>(Stream stream)
		{
			Assert.IsNotNull(stream, "stream");

			try
			{
				// Awaited inside the try so that a faulted task is rewrapped like a synchronous
				// failure.
				return await mService.DeserializeAsync<T>(stream, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		/// Deserialize value in the file.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="filePath">File with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">filePath is null or empty.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
		public T Deserialize<T>(string filePath)
		{
			Assert.IsNotNullOrWhiteSpace(filePath, "filePath");

			try
			{
				return mService.Deserialize<T>(filePath, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		/// Deserialize value in the file.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="filePath">File with serialized value.</param>
		/// <returns>Value.</returns>
		/// <exception cref="ArgumentNullException">filePath is null or empty.</exception>
		/// <exception cref="SerializationException">Can't deserialize because of some error.</exception>
		public async Task<T> DeserializeAsync<T>(string filePath)
		{
			Assert.IsNotNullOrWhiteSpace(filePath, "filePath");

			try
			{
				return await mService.DeserializeAsync<T>(filePath, mExtraTypes);
			}
			catch (SerializationException ex)
			{
				throw CreatePortalSerializationException(ex);
			}
		}

		/// <summary>
		/// Always returns a new SerializationException, so callers catching that type receive both
		/// wrapped and direct failures the same way.
		/// </summary>
		private SerializationException CreatePortalSerializationException([NotNull] Exception ex)
		{
			return new SerializationException("Can't serialize. Serializer throwed exception", ex);
		}
	}
}
