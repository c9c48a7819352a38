/*
 * Keeps one XmlSerializer per combination of root type and extra types, reused across threads.
 */
namespace TelriRa.PackageBuilder.Serialization {
	using System;
	using System.Collections.Concurrent;
	using System.Linq;
	using System.Xml.Serialization;

	internal class XmlSerializerCache {
		private readonly ConcurrentDictionary<string, Lazy<XmlSerializer>> m_Serializers;

		public XmlSerializerCache() {
			m_Serializers = new ConcurrentDictionary<string, Lazy<XmlSerializer>>();
		}

		public XmlSerializer Get<T>(Type[] extraTypes = null) {
			return Get(typeof(T), extraTypes);
		}
		
		public XmlSerializer Get(Type type, Type[] extraTypes) {
			// The key is the assembly-qualified names of the type, then the extra types, joined by
			// ';', so the same extra types in a different order get a separate serializer. Lazy
			// ensures that only one serializer is built per key, even if GetOrAdd races.
			return m_Serializers
				.GetOrAdd(string.Join(";", new[] { type }.Concat(extraTypes ?? Type.EmptyTypes).Select(t => t.AssemblyQualifiedName)),
					key => new Lazy<XmlSerializer>(() => new XmlSerializer(type, extraTypes)))
				.Value;
		}
	}
}
