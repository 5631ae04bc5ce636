using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Zallelia.Mynos.Util
{
	/// <summary>
	/// Reads and writes the game's data as XML: plain (.xml) or encrypted (.myn).
	/// </summary>
	public static class XmlPersistence
	{
		public const string MynosNamespaceString = "http://www.zallelia.com/mynos";

		/// <summary>
		/// One serializer per type. .NET does not reuse serializers built with overrides, and each
		/// one generates an assembly, so building one per call would pile them up.
		/// </summary>
		private static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();
		private static Type[] dataTypes;
		private static XmlAttributeOverrides overrides;

		public static T ReadXmlFromFile<T>(string path, bool encoded)
		{
			// encoded means the .myn format of Encryption.
			string xml = encoded ? Encryption.Decrypt(File.ReadAllBytes(path)) : File.ReadAllText(path);
			using (var reader = new StringReader(xml))
			{
				return (T)SerializerFor(typeof(T)).Deserialize(reader);
			}
		}

		public static void WriteXmlToFile<T>(string path, T obj, bool encode)
		{
			var xml = new StringBuilder();
			// Makes the XML declaration say utf-8 instead of StringWriter's utf-16, which matches
			// the UTF-8 bytes written below.
			using (var writer = new Utf8StringWriter(xml))
			{
				// The object's runtime type is used so that a derived object is written in full. A
				// null object uses T.
				SerializerFor(obj == null ? typeof(T) : obj.GetType()).Serialize(writer, obj);
			}

			// A bare file name has no folder and is written to the working directory.
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}

			if (encode)
			{
				File.WriteAllBytes(path, Encryption.Encrypt(xml.ToString()));
			}
			else
			{
				File.WriteAllText(path, xml.ToString());
			}
		}

		/// <summary>
		/// A serializer that knows every event data class, since events carry their data as an object.
		/// Those classes and the action and event types are put into the Mynos namespace, so that the
		/// xsi:type names written for them are read back in documents whose default namespace is that one.
		/// </summary>
		internal static XmlSerializer SerializerFor(Type type)
		{
			// The lock also covers the one-time building of dataTypes and overrides.
			lock (serializers)
			{
				XmlSerializer serializer;
				if (!serializers.TryGetValue(type, out serializer))
				{
					if (dataTypes == null)
					{
						dataTypes = typeof(MynosEvent).Assembly.GetTypes()
							.Where(t => t.IsPublic && !t.IsAbstract && !t.IsGenericType && !t.IsInterface
								&& (t.Namespace == "Zallelia.Mynos.EventData" || t.Namespace == "Zallelia.Mynos.Math"))
							.Concat(new[] { typeof(MynosActionType), typeof(MynosEventType) })
							.ToArray();
						overrides = new XmlAttributeOverrides();
						foreach (Type dataType in dataTypes)
						{
							overrides.Add(dataType, new XmlAttributes { XmlType = new XmlTypeAttribute { Namespace = MynosNamespaceString } });
						}
					}
					// Every serializer gets the same dataTypes as extra types and the same
					// overrides.
					serializer = new XmlSerializer(type, overrides, dataTypes, null, null);
					serializers.Add(type, serializer);
				}
				return serializer;
			}
		}

		private class Utf8StringWriter : StringWriter
		{
			public Utf8StringWriter(StringBuilder builder) : base(builder)
			{
			}

			public override Encoding Encoding
			{
				get { return Encoding.UTF8; }
			}
		}
	}
}
