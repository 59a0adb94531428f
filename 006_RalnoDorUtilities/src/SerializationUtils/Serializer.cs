using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoDor.Utilities.SerializationUtils
{
    /// <summary>
    /// Writes objects to XML files and reads them back, plain or encrypted with a password.
    /// </summary>
    public static class Serializer
    {
        #region Plain XML

        public static void SerializeXml(object oSerializationObject, string fullPath)
        {
            using (var stream = new FileStream(fullPath, FileMode.Create))
            {
                new XmlSerializer(oSerializationObject.GetType()).Serialize(stream, oSerializationObject);
            }
        }

        /// <summary>
        /// The object as XML text.
        /// </summary>
        public static string SerializeXml(object oSerializationObject)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(oSerializationObject.GetType()).Serialize(writer, oSerializationObject);
                return writer.ToString();
            }
        }

        /// <summary>
        /// With catchExceptions, a file that cannot be read gives null; otherwise the error is thrown. With
        /// useCanDeserializeToCheck, a file whose root does not fit the type gives null.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string fullPath, bool catchExceptions, bool useCanDeserializeToCheck)
        {
            try
            {
                using (var reader = XmlReader.Create(fullPath))
                {
                    var serializer = new XmlSerializer(oSerializationClass);
                    if (useCanDeserializeToCheck && !serializer.CanDeserialize(reader))
                        return null;
                    return serializer.Deserialize(reader);
                }
            }
            catch when (catchExceptions)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads an object from XML text; with catchExceptions, text that cannot be read gives null.
        /// </summary>
        public static object DeserializeXml(string xmlText, Type oSerializationClass, bool catchExceptions)
        {
            try
            {
                using (var reader = new StringReader(xmlText))
                {
                    return new XmlSerializer(oSerializationClass).Deserialize(reader);
                }
            }
            catch when (catchExceptions)
            {
                return null;
            }
        }

        #endregion

        #region Encrypted XML

        /// <summary>
        /// Writes the object as XML encrypted with AES: a random 16-byte IV, then the cipher text. The key is the
        /// SHA-256 hash of the password.
        /// </summary>
        public static void SerializeXml(object oSerializationObject, string fullPath, string password)
        {
            using (var aes = CreateAes(password))
            using (var stream = new FileStream(fullPath, FileMode.Create))
            {
                stream.Write(aes.IV, 0, aes.IV.Length);
                using (var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    new XmlSerializer(oSerializationObject.GetType()).Serialize(cryptoStream, oSerializationObject);
                }
            }
        }

        /// <summary>
        /// Reads a file written by the encrypting SerializeXml; a wrong password throws.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string fullPath, string password)
        {
            using (var aes = CreateAes(password))
            using (var stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                var iv = new byte[aes.IV.Length];
                if (stream.Read(iv, 0, iv.Length) != iv.Length)
                    throw new InvalidDataException($"{fullPath} is not an encrypted XML file.");
                aes.IV = iv;
                using (var cryptoStream = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    return new XmlSerializer(oSerializationClass).Deserialize(cryptoStream);
                }
            }
        }

        private static Aes CreateAes(string password)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
            }
            aes.GenerateIV();
            return aes;
        }

        #endregion
    }
}
