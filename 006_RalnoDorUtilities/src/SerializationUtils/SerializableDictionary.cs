/*
 * Lets a dictionary pass through XmlSerializer by writing each pair as an item element with key
 * and value children. Each key and value is serialized by an XmlSerializer made for its type.
 * ReadXml expects exactly WriteXml's layout, so the two must change together.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RalnoDor.Utilities.SerializationUtils
{
    /// <summary>
    /// A dictionary the XML serializer can write and read: an "item" element a pair, holding its "key" and "value".
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region IXmlSerializable

        /// <summary>
        /// IXmlSerializable expects null here; no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Pairs read replace the values already held under their keys.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // This is read before ReadStartElement because an empty wrapper such as <d/> has no
            // end tag, and ReadEndElement would then fail.
            var isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;
            // MoveToContent skips whitespace, so the loop runs while the next node is another item
            // and stops at the wrapper's end tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                this[key] = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
            }
            // This consumes the wrapper's end tag and leaves the caller's reader after this
            // dictionary.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // The caller's serializer writes the wrapper element, so only the items are written
            // here.
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        #endregion IXmlSerializable
    }
}
