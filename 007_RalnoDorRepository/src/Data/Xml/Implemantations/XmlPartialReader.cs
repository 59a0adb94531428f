/*
 * Reads and replaces a single named element inside an existing XML file, leaving the rest of the
 * file as it was. A read extracts the inner XML of the first element with that local name, wraps
 * it in a declaration and fresh tags named after the element, and deserializes that text as T. A
 * write serializes T without a declaration or namespace attributes, renames the original file to
 * an unused name, and streams it back to the original path with the element swapped for the new
 * text. It then deletes the renamed copy; on failure the copy is moved back instead.
 */
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Utilities;
using RalnoDor.Utilities.SerializationUtils;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoDor.Repository.Data.Xml.Implemantations
{
    public class XmlPartialReader<T> : IXmlReader<T> where T : class
    {
        private string _repositoryPath;
        private string _elementName;

        public XmlPartialReader(string repositoryPath ,string elementName)
        {
            _repositoryPath = repositoryPath;
            _elementName = elementName;
        }

        public T DeserializeItem()
        {
            StringBuilder xmlText = new StringBuilder();

            try
            {
                if (InputOutputUtilities.FileExists(_repositoryPath))
                {
                    xmlText = ReadXml(_repositoryPath, _elementName);
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception) { return default(T); }

            // Deserialize runs outside the try, so whatever Serializer.DeserializeXml does with
            // text lacking the element reaches the caller.
            return Deserialize(xmlText?.ToString());
        }

        public bool SerializeItem(T item)
        {
            try
            {
                // The backup name is chosen before serializing, e.g. "settings.xml" becomes
                // "settings.xml.xml" when that name is free.
                var fileName = GetNonExistingFile(_repositoryPath);

                var serializedItem = Serialize(item);

                // On a failed serialization the file is left untouched and the method returns
                // false.
                if (!String.IsNullOrWhiteSpace(serializedItem))
                {
                    // A missing source file makes this move throw, which the outer catch turns
                    // into false; from here until TransformXml recreates it, the original path
                    // does not exist.
                    File.Move(_repositoryPath, fileName);

                    try
                    {
                        TransformXml(fileName, _repositoryPath, _elementName, serializedItem);
                        File.Delete(fileName);
                    }
                    catch
                    {
                        // The partly written target is removed so the backup can take back the
                        // original name; the rethrow is then turned into false by the outer catch.
                        if (File.Exists(_repositoryPath))
                            File.Delete(_repositoryPath);

                        File.Move(fileName, _repositoryPath);
                        throw;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            } catch { }

            return false;
        }

        string GetStarting()
        {
            return "<?xml version=\"1.0\" ?>";
        }

        string GetStartingNode(string elementName)
        {
            return "<" + elementName + ">";
        }

        string GetEndingNode(string elementName)
        {
            return "</" + elementName + ">";
        }


        /// <summary>
        /// If no element with that local name exists, the builder ends right after the opening tag
        /// and the document is left unclosed. The search matches the _elementName field, while the
        /// wrapping tags use the elementName parameter.
        /// </summary>
        public StringBuilder ReadXml(string fullPath, string elementName)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(GetStarting());
            stringBuilder.Append(GetStartingNode(elementName));

            using (Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                // The reader starts before the first node, with an empty LocalName, so this
                // advances node by node until the first node named _elementName or the end of the
                // file.
                while (reader.LocalName != _elementName && !reader.EOF)
                {
                    reader.Read();
                }

                if (reader.LocalName == _elementName)
                {
                    // ReadInnerXml returns the element's content without its own tags, so a
                    // closing tag is appended to match the opening tag added above.
                    stringBuilder.Append(reader.ReadInnerXml());
                    stringBuilder.Append(GetEndingNode(_elementName));
                }
            }
            
            return stringBuilder;
        }
        
        public T Deserialize(string xmlText)
        {
            return Serializer.DeserializeXml(xmlText, typeof(T), true) as T;
        }
        
        public string Serialize(T item)
        {
            StringBuilder sb = new StringBuilder();
            XmlSerializer xSer = new XmlSerializer(typeof(T));
            XmlWriterSettings setting = new XmlWriterSettings();
            // Without a declaration, the text can be written raw into the middle of another
            // document.
            setting.OmitXmlDeclaration = true;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding its
            // default xsi and xsd namespace declarations.
            ns.Add("", "");

            using (XmlWriter writer = (setting == null) ? XmlWriter.Create(sb) : XmlWriter.Create(sb, setting))
            {
                try
                {
                    xSer.Serialize(writer, item, ns);
                } catch
                {
                    // Returning from inside the using still disposes the writer, and the null
                    // result makes SerializeItem leave the file alone.
                    return null;
                }
            }
            
            return sb.ToString();
        }

        void TransformXml(string from, string to, string elementNameToSwap, string swapValue)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Auto conformance lets the writer accept whatever sequence of nodes is copied,
            // including the raw fragment.
            settings.ConformanceLevel = ConformanceLevel.Auto;

            using (Stream str1 = new FileStream(from, FileMode.Open, FileAccess.Read))
            using(Stream str2 = File.Create(to))
            using (XmlReader reader = XmlReader.Create(str1))
            using (XmlWriter writer = XmlWriter.Create(str2, settings))
            {
                while (reader.Read())
                {
                    // Name includes any prefix, unlike the LocalName match in ReadXml.
                    // ReadInnerXml consumes the element's content and end tag, so neither original
                    // tag is copied and the whole element is replaced by swapValue, whose own root
                    // element takes its place. The reader then sits on the following node, which
                    // WriteNode copies before the loop reads on.
                    if (reader.Name == elementNameToSwap)
                    {
                        reader.ReadInnerXml();
                        writer.WriteRaw(swapValue);
                    }

                    WriteNode(reader, writer);
                }
            }
        }

        public string GetNonExistingFile(string fullPath)
        {
            StringBuilder strBldr = new StringBuilder(fullPath);
            while (File.Exists(strBldr.ToString()))
            {
                // Appends ".xml" repeatedly until the name is unused, so "a.xml" with "a.xml.xml"
                // already taken gives "a.xml.xml.xml".
                strBldr.Append(".xml");
            }

            return strBldr.ToString();
        }

        /// <summary>
        /// Copies the single node the reader is on to the writer; node types not listed in the
        /// switch are not written.
        /// </summary>
        private static void WriteNode(XmlReader reader, XmlWriter writer)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    // Only the start tag and attributes are written here; a non-empty element is
                    // closed later, when its EndElement node arrives.
                    writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    writer.WriteAttributes(reader, true);
                    if (reader.IsEmptyElement)
                    {
                        writer.WriteEndElement();
                    }
                    break;

                case XmlNodeType.Text:
                    writer.WriteString(reader.Value);
                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteWhitespace(reader.Value);
                    break;

                case XmlNodeType.CDATA:
                    writer.WriteCData(reader.Value);
                    break;
                case XmlNodeType.EntityReference:
                    writer.WriteEntityRef(reader.Name);
                    break;

                case XmlNodeType.EndElement:
                    writer.WriteFullEndElement();
                    break;
                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.XmlDeclaration:
                    // The source's XML declaration is reproduced as a processing instruction named
                    // "xml".
                    writer.WriteProcessingInstruction(reader.Name, reader.Value);
                    break;
                case XmlNodeType.DocumentType:
                    writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"),
                                        reader.Value);
                    break;
                case XmlNodeType.Comment:
                    writer.WriteComment(reader.Value);
                    break;
            }
        }
    }
}
