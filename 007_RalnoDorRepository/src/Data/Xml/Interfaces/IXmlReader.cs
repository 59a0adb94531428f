namespace RalnoDor.Repository.Data.Xml.Interfaces
{
    /// <summary>
    /// Reads and writes one object kept as XML; reading gives null where there is none.
    /// </summary>
    public interface IXmlReader<T>
    {
        T DeserializeItem();

        bool SerializeItem(T item);
    }
}
