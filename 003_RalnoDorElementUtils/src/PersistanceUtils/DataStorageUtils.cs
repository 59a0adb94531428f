using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RalnoDor.ElementUtils.PersistanceUtils
{
    /// <summary>
    /// The document's data storage elements that hold entities of a schema.
    /// </summary>
    public static class DataStorageUtils
    {
        /// <summary>
        /// The first data storage holding an entity of the schema; null where none does.
        /// </summary>
        public static DataStorage GetDataStorage(Document document, Schema schema)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DataStorage)).Cast<DataStorage>().FirstOrDefault(x => x.GetEntity(schema).IsValid());
        }

        /// <summary>
        /// The entity of the schema on the document's data storage; null where none holds one.
        /// </summary>
        public static Entity GetSchemaEntity(Document document, Schema schema)
        {
            return GetDataStorage(document, schema)?.GetEntity(schema);
        }
    }
}
