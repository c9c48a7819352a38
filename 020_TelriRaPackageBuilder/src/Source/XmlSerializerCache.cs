namespace TelriRa.PackageBuilder.Serialization {
	using System;
	using System.Collections.Concurrent;
	using System.Xml.Serialization;

	internal class XmlSerializerCache {
		private readonly ConcurrentDictionary<Type, Lazy<XmlSerializer>> m_Serializers;

		public XmlSerializerCache() {
			m_Serializers = new ConcurrentDictionary<Type, Lazy<XmlSerializer>>();
		}

		public XmlSerializer Get<T>(Type[] extraTypes = null) {
			return Get(typeof(T), extraTypes);
		}
		
		public XmlSerializer Get(Type type, Type[] extraTypes) {
			return m_Serializers
				.GetOrAdd(type, t => new Lazy<XmlSerializer>(() => new XmlSerializer(t, extraTypes)))
				.Value;
		}
	}
}
