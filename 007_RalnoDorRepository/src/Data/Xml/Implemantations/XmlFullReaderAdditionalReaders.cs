/*
 * Extends the whole-file reader with fallback sources. Its own file is tried first, and only when
 * that yields null are the additional readers asked, in list order; the first non-null result
 * wins. With serializeOnResult set, that result is written to this reader's own path through the
 * inherited SerializeItem, so a later read finds it locally.
 */
#region StandardNamespaces
using System.Collections;
using System.Collections.Generic;
#endregion
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Utilities;
using RalnoDor.Utilities.SerializationUtils;

namespace RalnoDor.Repository.Data.Xml.Implemantations
{
    public class XmlFullReaderAdditionalReaders<T> : XmlFullReader<T>
        where T : class
    {
        bool _serializeOnResult;
        /// <summary>
        /// Kept here as well because the base class holds its copy in a private field.
        /// </summary>
        bool _checkForCanDeserialize;
        List<IXmlReader<T>> _additionalReaders;

        public XmlFullReaderAdditionalReaders(string repositoryPath, List<IXmlReader<T>> additionalReaders, bool serializeOnResult, bool checkForCanDeserialize) : base(repositoryPath, checkForCanDeserialize)
        {
            _serializeOnResult = serializeOnResult;
            _checkForCanDeserialize = checkForCanDeserialize;
            _additionalReaders = additionalReaders;
        }

        public override T DeserializeItem()
        {
            T result = null;

            try
            {
                if (InputOutputUtilities.FileExists(XmlFilePath))
                {
                    try
                    {
                        result = Serializer.DeserializeXml(typeof(T), XmlFilePath,
                                            false, _checkForCanDeserialize) as T;
                    }
                    catch
                    {
                        result = null;
                    }
                }

                // A null or empty reader list skips the fallback and leaves result null.
                if (result == null && !CollectionUtils.IsNullOrEmptyIList((IList)_additionalReaders))
                {
                    foreach (IXmlReader<T> reader in _additionalReaders)
                    {
                        result = reader.DeserializeItem();
                        if (result != null)
                        {
                            if (!_serializeOnResult)
                                break;

                            // Its true/false result is not checked; the found item is returned
                            // either way.
                            SerializeItem(result);
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            // An exception from a fallback reader or from the write-back ends the search, and
            // result keeps whatever was last assigned to it.
            return result;
        }
    }
}
