// Stand-in of the Revit API's extensible storage (Autodesk.Revit.DB.ExtensibleStorage): schemas built once a session
// and looked up by their GUID, entities of a schema's fields kept per element in the in-memory document, and the data
// storage elements that hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();

        /// <summary>
        /// A copy of the element's entity of the schema; an entity that is not valid where it has none.
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            return _entities.TryGetValue(schema.GUID, out var entity) ? new Entity(entity) : new Entity();
        }

        /// <summary>
        /// Keeps a copy of the entity on the element in place of the one of its schema; needs an open transaction.
        /// </summary>
        public void SetEntity(Entity entity)
        {
            if (!Document.IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("An entity is set in a transaction only.");
            _entities[entity.Schema.GUID] = new Entity(entity);
        }
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }

    public class DataStorage : Element
    {
        /// <summary>
        /// A new data storage element; needs an open transaction.
        /// </summary>
        public static DataStorage Create(Document document)
        {
            if (!document.IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("A data storage is created in a transaction only.");
            return document.AddElement(new DataStorage());
        }
    }

    public class Field
    {
        internal Field(Schema schema, string fieldName, Type keyType, Type valueType)
        {
            Schema = schema;
            FieldName = fieldName;
            KeyType = keyType;
            ValueType = valueType;
        }

        public Schema Schema { get; }

        public string FieldName { get; }

        /// <summary>
        /// The type of a map field's keys; null for other fields.
        /// </summary>
        public Type KeyType { get; }

        public Type ValueType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type keyType, Type valueType)
        {
            FieldName = fieldName;
            KeyType = keyType;
            ValueType = valueType;
        }

        internal string FieldName { get; }

        internal Type KeyType { get; }

        internal Type ValueType { get; }

        public FieldBuilder SetDocumentation(string documentation) => this;
    }

    public class Schema
    {
        /// <summary>
        /// The schemas of the session, as the host keeps them across documents.
        /// </summary>
        private static readonly Dictionary<Guid, Schema> Schemas = new Dictionary<Guid, Schema>();

        private readonly List<Field> _fields;

        internal Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            SchemaName = builder.SchemaName;
            _fields = builder.Fields.Select(x => new Field(this, x.FieldName, x.KeyType, x.ValueType)).ToList();
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        public Field GetField(string fieldName) => _fields.FirstOrDefault(x => x.FieldName == fieldName);

        /// <summary>
        /// The schema of the GUID; null where none is built.
        /// </summary>
        public static Schema Lookup(Guid guid) => Schemas.TryGetValue(guid, out var schema) ? schema : null;

        internal static Schema Register(Schema schema)
        {
            if (Schemas.ContainsKey(schema.GUID))
                throw new Exceptions.ArgumentException("A schema of this GUID is built already.");
            Schemas.Add(schema.GUID, schema);
            return schema;
        }
    }

    public class SchemaBuilder
    {
        public SchemaBuilder(Guid guid)
        {
            Guid = guid;
        }

        internal Guid Guid { get; }

        internal string SchemaName { get; private set; }

        internal List<FieldBuilder> Fields { get; } = new List<FieldBuilder>();

        public SchemaBuilder SetReadAccessLevel(AccessLevel accessLevel) => this;

        public SchemaBuilder SetWriteAccessLevel(AccessLevel accessLevel) => this;

        public SchemaBuilder SetVendorId(string vendorId) => this;

        public SchemaBuilder SetDocumentation(string documentation) => this;

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            SchemaName = schemaName;
            return this;
        }

        /// <summary>
        /// A field holding a dictionary of the key and value types.
        /// </summary>
        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType)
        {
            var field = new FieldBuilder(fieldName, keyType, valueType);
            Fields.Add(field);
            return field;
        }

        /// <summary>
        /// The schema built, known to the session from now on.
        /// </summary>
        public Schema Finish() => Schema.Register(new Schema(this));
    }

    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// An entity of no schema: not valid.
        /// </summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        internal Entity(Entity entity)
        {
            Schema = entity.Schema;
            _values = new Dictionary<string, object>(entity._values);
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        /// <summary>
        /// The field's value; an empty map where a map field holds none yet.
        /// </summary>
        public T Get<T>(string fieldName)
        {
            var field = Schema?.GetField(fieldName) ?? throw new Exceptions.ArgumentException("The schema has no field of this name.");
            if (_values.TryGetValue(fieldName, out var value))
                return (T)value;
            return field.KeyType != null ? (T)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType)) : default(T);
        }

        /// <summary>
        /// Keeps a copy of a map's pairs.
        /// </summary>
        public void Set<T>(Field field, T value)
        {
            if (field?.Schema != Schema)
                throw new Exceptions.ArgumentException("The field is not of the entity's schema.");
            _values[field.FieldName] = value is System.Collections.IDictionary map ? Activator.CreateInstance(value.GetType(), map) : value;
        }
    }
}
