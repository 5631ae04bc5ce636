/*
 * Wraps a Dictionary, forwards every lookup and change to it, and adds IXmlSerializable so
 * XmlSerializer can persist it. WriteXml writes one Item element per pair, with Key and Value
 * children that each hold the object as the serializer for its type writes it. ReadXml reads that
 * same shape back. The wrapper element around the items is opened and closed by ReadXml but left
 * to the caller by WriteXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Collections
{
	/// <summary>
	/// A dictionary that XmlSerializer can write and read (savegames, settings, scene histories),
	/// as a list of Item elements, each with a Key and a Value.
	/// </summary>
	[Serializable]
	public class AlcatrazDictionary<TKey, TValue> : ISerializableDictionary<TKey, TValue>, IEnumerable<KeyValuePair<TKey, TValue>>, IXmlSerializable
	{
		private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

		public Dictionary<TKey, TValue> Dictionary
		{
			get { return this.dictionary; }
		}

		/// <summary>
		/// Reading a missing key throws, unlike TryGetValue. Writing adds the key or overwrites its
		/// value.
		/// </summary>
		public TValue this[TKey key]
		{
			get { return this.dictionary[key]; }
			set { this.dictionary[key] = value; }
		}

		public ICollection<TKey> Keys
		{
			get { return this.dictionary.Keys; }
		}

		public TValue GetValue(TKey key)
		{
			return this.dictionary[key];
		}

		public void SetValue(TKey key, TValue value)
		{
			this.dictionary[key] = value;
		}

		public int GetCount()
		{
			return this.dictionary.Count;
		}

		public bool ContainsKey(TKey key)
		{
			return this.dictionary.ContainsKey(key);
		}

		/// <summary>
		/// Throws on a key that is already present, whereas SetValue and the indexer overwrite it.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			this.dictionary.Add(key, value);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return this.dictionary.TryGetValue(key, out value);
		}

		public bool Remove(TKey key)
		{
			return this.dictionary.Remove(key);
		}

		public void Clear()
		{
			this.dictionary.Clear();
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}

		/// <summary>
		/// All three enumerators come from the same inner dictionary and yield the same pairs.
		/// </summary>
		IEnumerator ISerializableDictionary<TKey, TValue>.GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}

		public XmlSchema GetSchema()
		{
			// Returns no schema, as IXmlSerializable expects from a type that writes its own XML.
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			XmlSerializer keySerializer = XmlPersistence.SerializerFor(typeof(TKey));
			XmlSerializer valueSerializer = XmlPersistence.SerializerFor(typeof(TValue));
			// A self-closing wrapper has no end tag, so once its start has been read there is
			// nothing more to consume.
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (empty)
			{
				return;
			}

			reader.MoveToContent();
			// Each pass consumes one Item with its Key and Value, and MoveToContent skips
			// whitespace before the next test. The loop stops at the wrapper's end tag, which is
			// then read below.
			while (reader.NodeType == XmlNodeType.Element)
			{
				reader.ReadStartElement("Item");
				reader.ReadStartElement("Key");
				var key = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadStartElement("Value");
				var value = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadEndElement();
				// Pairs are added to whatever the dictionary already holds, and a key repeated in
				// the XML throws.
				this.dictionary.Add(key, value);
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer = XmlPersistence.SerializerFor(typeof(TKey));
			XmlSerializer valueSerializer = XmlPersistence.SerializerFor(typeof(TValue));
			// Pairs are written in the inner dictionary's enumeration order.
			foreach (KeyValuePair<TKey, TValue> pair in this.dictionary)
			{
				writer.WriteStartElement("Item");
				writer.WriteStartElement("Key");
				keySerializer.Serialize(writer, pair.Key);
				writer.WriteEndElement();
				writer.WriteStartElement("Value");
				valueSerializer.Serialize(writer, pair.Value);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// The same XML-serialisable dictionary under the name that the scene histories, input settings and objectives use.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : AlcatrazDictionary<TKey, TValue>
	{
	}
}
