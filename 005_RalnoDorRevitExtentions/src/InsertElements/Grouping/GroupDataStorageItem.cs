/*
 * Persists named groups of element ids, each with a reference plane id, as one XML string inside a
 * Revit extensible-storage map field on a DataStorage element. The constructor finds or creates
 * that element, then loads the model from the schema entity. SetGroupIds and the getters work only
 * on the in-memory GroupsModel, so edits reach the document only when Serialize writes a new
 * entity. The static base class owns the schema identity and lookup. MepSchemaSubclass is a
 * separate holder for a grid cell position, a lock flag and related grid data.
 */
using System;
using System.Collections.Generic;
using RalnoDor.ElementUtils;
using RalnoDor.ElementUtils.PersistanceUtils;
using RalnoDor.Revit.Extentions.InsertElements.VirtualGrid;
using RalnoDor.Revit.Extentions.InsertElements.VirtualGrid.Binding;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RalnoDor.Revit.Extentions.InsertElements.VirtualGrid.Schemas;
using RalnoDor.Revit.Extentions.Utilities;

namespace RalnoDor.Revit.Extentions.InsertElements.Grouping
{
    /// <summary>
    /// One stored group: its name, its element ids as ints, and a reference plane id, which is -1
    /// when set through the two-argument SetGroupIds.
    /// </summary>
    public class GroupDataStorageItem
    {
        public string GroupID { get; set; }

        public List<int> GroupElementIds { get; set; }
        public int ReferencePlaneId { get; set; }
    }

    /// <summary>
    /// Root object serialized to XML as a whole; Groups starts as an empty list, and its setter can
    /// replace the list.
    /// </summary>
    public class GroupDataStorageModel
    {
        List<GroupDataStorageItem> groups = new List<GroupDataStorageItem>();

        public List<GroupDataStorageItem> Groups
        {
            get { return groups; }
            set { groups = value; }
        }
    }

    public class GroupProjectInfoPersistence : GroupProjectInfoPersistenceBase
    {
        /// <summary>
        /// Element that Serialize writes to. When none is found, the constructor creates one, which
        /// is a document change, so Revit needs an open transaction then.
        /// </summary>
        DataStorage dataStorage;
        /// <summary>
        /// In-memory copy of the groups; it starts empty and stays empty when nothing valid can be
        /// read.
        /// </summary>
        GroupDataStorageModel GroupsModel= new GroupDataStorageModel();

        public GroupProjectInfoPersistence(Document doc, bool toRemovwe = true)
        {


            //Get the DataStorage
            dataStorage = DataStorageUtils.GetDataStorage(doc, GetOrCreateSchema()) ??
                DataStorage.Create(doc);

          

            // The entity is looked up again through the schema rather than read from dataStorage.
            Entity entity = GetSchemaEntity(doc);

            if (entity != null && entity.IsValid())
            {
                // Get the groups data from the entity.
                try
                {
                    // A missing "GroupsData" key or bad XML throws here; the catch keeps the empty
                    // model set at construction.
                    var points = entity.Get<IDictionary<string, string>>(FieldName);
                    GroupsModel = RalnoDor.Utilities.SerializationUtils.Serializer.DeserializeXml(points["GroupsData"], typeof(GroupDataStorageModel), true) as GroupDataStorageModel;
                }
                catch
                {

                }
            }

            // The deserializer can return null, or an object that the 'as' cast turns into null.
            if (GroupsModel == null)
            {
                GroupsModel = new GroupDataStorageModel();
            }
        }

        /// <summary>
        /// Writes a fresh entity that replaces the whole field, so the map only ever holds the
        /// single "GroupsData" key. A failure before the entity is set, for example calling it
        /// outside an open transaction, is thrown on to the caller, and nothing is saved; a failed
        /// regeneration after it is set leaves the groups saved.
        /// </summary>
        public void Serialize()
        {
            bool stored = false;
            try
            {


                Dictionary<string, string> toSerialize = new Dictionary<string, string>();

                Schema schemaL = GetOrCreateSchema();
                Field fieldL = schemaL.GetField(FieldName);
                Entity entityL = new Entity(schemaL);

                toSerialize.Add("GroupsData", RalnoDor.Utilities.SerializationUtils.Serializer.SerializeXml(GroupsModel));


                entityL.Set<IDictionary<string, string>>(fieldL, toSerialize);
                dataStorage.SetEntity(entityL);
                stored = true;
                DocumentRefreshUtils.RegenerateDocument(dataStorage.Document);
            }
            catch
            {
                if (!stored)
                    throw;
            }
        }

        /// <summary>
        /// Uses -1 as the reference plane id.
        /// </summary>
        public void SetGroupIds(string groupID, List<int> groupElementIds)
        {
            SetGroupIds(groupID, groupElementIds, -1);
        }

        public void SetGroupIds(string groupID, List<int> groupElementIds, int referencePlaneId)
        {

            //Check if exists
            try
            {
                // Matching ignores case, so "Wall" replaces an existing "wall" entry. Any
                // exception in the search is swallowed, and the call then changes nothing.
                var gd = GroupsModel.Groups.Find(x => x.GroupID.ToLower() == groupID?.ToLower());

                if (gd != null)
                {
                    // The caller's list is stored as is, not copied, so later edits to it change
                    // the model.
                    gd.GroupElementIds = groupElementIds;
                    gd.ReferencePlaneId = referencePlaneId;
                }
                else
                {
                    GroupsModel.Groups.Add(new GroupDataStorageItem() { GroupID = groupID, GroupElementIds = groupElementIds, ReferencePlaneId = referencePlaneId });
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns null when no group matches, or when groupID is null, because ToLower then throws
        /// and the catch falls through.
        /// </summary>
        public List<int> GetGroupIds(string groupID)
        {

            try
            {
                var gd = GroupsModel.Groups.Find(x => x.GroupID.ToLower() == groupID.ToLower());

                if (gd != null)
                {
                    // Returns the stored list itself, so changes the caller makes to it alter the
                    // model.
                    return gd.GroupElementIds;
                }


            }
            catch
            {

            }
            return null;

        }

        //Returns Group Name, and GroupElementsID with ReferencePlaneId
        public Dictionary<string, System.Tuple<List<int>, int>> GetAllGroups()
        {
            // Keys are the GroupID strings exactly as stored, with no case folding.
            Dictionary<string, Tuple<List<int>, int>> allGroups = new Dictionary<string, Tuple<List<int>, int>>();

            try
            {
                foreach (var gd in GroupsModel.Groups)
                {

                    // Groups with a null id list are left out. A duplicate GroupID makes Add
                    // throw, which ends the loop, and the entries gathered so far are returned.
                    if (gd.GroupElementIds != null)
                        allGroups.Add(gd.GroupID, new Tuple<List<int>, int>(gd.GroupElementIds, gd.ReferencePlaneId));
                }

            }
            catch
            {

            }

            return allGroups;

        }

    }


    public class GroupProjectInfoPersistenceBase
    {
        /// <summary>
        /// Static, so every instance shares it; setting SchemaGuid changes which schema all later
        /// lookups and creations use.
        /// </summary>
        static Guid _schemaGuid = new Guid("D2F52538-C345-4B5C-ACEC-1875D11B5B48");
        static string _schemaName = "t4r_GroupDataStorageSchema";
        static string _documentation = "Schema for Hidden Group Support";

        static string _fieldName = "GroupIDsDataField";

        /// <summary>
        /// Field Name, Where the Data is Stored.
        /// </summary>
        public static string FieldName
        {
            get { return _fieldName; }
        }

        public static Guid SchemaGuid
        {
            get { return _schemaGuid; }
            set { _schemaGuid = value; }
        }

        public GroupProjectInfoPersistenceBase()
        {
        }

        /// <summary>
        /// Builds a schema with public read and write access and one string-to-string map field.
        /// Finish registers it, so later Schema.Lookup calls with the same guid find it.
        /// </summary>
        static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId("AGAC");
            schemaBuilder.SetSchemaName(_schemaName);
            if (_documentation != null)
            { schemaBuilder.SetDocumentation(_documentation); }

            FieldBuilder fieldBuilder = schemaBuilder.AddMapField(_fieldName, typeof(string), typeof(string));

            fieldBuilder.SetDocumentation(_documentation);
            return schemaBuilder.Finish();
        }

        public static Schema GetSchema()
        {
            try
            {
                // Returns null when no schema with this guid is registered, or when the lookup
                // throws.
                return Schema.Lookup(_schemaGuid);
            }
            catch (Exception)
            { }
            return null;
        }

        public static Schema GetOrCreateSchema()
        {
            try
            {
                // Lookup first and create only on a miss, because the same guid cannot be built
                // twice. Any exception returns null, which makes GetSchemaEntity return null and
                // the constructor skip loading.
                Schema schema = Schema.Lookup(_schemaGuid);

                if (schema == null)
                    schema = CreateSchema();

                return schema;
            }
            catch (Exception)
            { }
            return null;
        }

        // Get the entity from storage by schema
        public static Entity GetSchemaEntity(Document doc)
        {
            Schema schema = GetOrCreateSchema();
            return schema != null ? DataStorageUtils.GetSchemaEntity(doc, schema) : null;
        }

    }


    /// <summary>
    /// Holds a grid cell position, a lock flag, grid and extend info, and a group-to-group binding.
    /// </summary>
    public class MepSchemaSubclass
    {

        /// <summary>
        /// Both indices are -1 until a value is assigned, for example through the parameterless
        /// constructor.
        /// </summary>
        int _xIndex = -1;
        int _yIndex = -1;

        VirtualGridInfo _gridInfo;
        LockedGroupExtendInfo _extendInfo;

        bool _locked;

        /// <summary>
        /// Public field that neither constructor sets, so it stays null until assigned.
        /// </summary>
        public GroupToGroupBinding binding;

        public LockedGroupExtendInfo ExtendInfo
        {
            get { return _extendInfo; }
            set { _extendInfo = value; }
        }

        public VirtualGridInfo GridInfo
        {
            get { return _gridInfo; }
            set { _gridInfo = value; }
        }
        public int XIndex { get => _xIndex; set => _xIndex = value; }
        public int YIndex { get => _yIndex; set => _yIndex = value; }
        public bool Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }


        public MepSchemaSubclass()
        {

        }

        /// <summary>
        /// Sets every field except binding; gridInfo and extendInfo stay null when omitted.
        /// </summary>
        public MepSchemaSubclass(int x, int y, bool locked = false, VirtualGridInfo gridInfo = null, LockedGroupExtendInfo extendInfo = null)
        {
            _xIndex = x;
            _yIndex = y;

            _locked = locked;
            _gridInfo = gridInfo;
            _extendInfo = extendInfo;
        }
    }

}
