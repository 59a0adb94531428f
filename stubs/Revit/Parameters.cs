// Stand-in of the Revit API (Autodesk.Revit.DB parameters): the values an element holds by name or built-in id, each
// with its storage type, its data type and its group, and the host's English labels of the built-in parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Models the values that elements hold. A Parameter takes its storage type from the runtime
    /// type of the value it is built with, and builds its definition from a name or a built-in id.
    /// A Set of another storage type is refused. Built-in parameters are named through LabelUtils,
    /// whose English labels cover only some of the listed ids. Spec and group ids are ForgeTypeId
    /// strings that are compared by their text.
    /// </summary>
    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        HOST_ID_PARAM = -1001001,
        SYMBOL_NAME_PARAM = -1002002,
        FAMILY_HOSTING_BEHAVIOR = -1011028,
        LEADER_OFFSET_SHEET = -1006503,
        ROOM_DEPARTMENT = -1006308,
        BASEPOINT_EASTWEST_PARAM = -1001408,
        BASEPOINT_NORTHSOUTH_PARAM = -1001407,
        BASEPOINT_ELEVATION_PARAM = -1001406,
        STRUCTURAL_FRAME_CUT_LENGTH = -1001375,
        STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM = -1018301,
        RBS_CURVE_DIAMETER_PARAM = -1114132,
        RBS_CURVE_WIDTH_PARAM = -1114133,
        RBS_CURVE_HEIGHT_PARAM = -1114134,
        RBS_REFERENCE_INSULATION_THICKNESS = -1140201,
        RBS_CABLETRAY_WIDTH_PARAM = -1140111,
        RBS_CABLETRAY_HEIGHT_PARAM = -1140112,
        RBS_CONDUIT_OUTER_DIAM_PARAM = -1140120,
        RBS_PIPE_OUTER_DIAMETER = -1140236,
        RBS_PIPE_SLOPE = -1140238,
        ID_PARAM = -1002100,
        ELEM_FAMILY_PARAM = -1002110,
        SYMBOL_FAMILY_NAME_PARAM = -1002003,
        ELEM_CATEGORY_PARAM = -1140362,
        FAMILY_STRUCT_MATERIAL_TYPE = -1013101,
        STRUCTURAL_SECTION_COMMON_WIDTH = -1154601,
        STRUCTURAL_SECTION_COMMON_HEIGHT = -1154602,
        FAMILY_BASE_LEVEL_PARAM = -1001352,
        FAMILY_BASE_LEVEL_OFFSET_PARAM = -1001353,
        FAMILY_TOP_LEVEL_PARAM = -1001354,
        FAMILY_TOP_LEVEL_OFFSET_PARAM = -1001355,
        ROOM_NAME = -1006920,
        ROOM_NUMBER = -1006921,
        SPACE_ZONE_NAME = -1155201,
        ALL_MODEL_MARK = -1001203,
        FUNCTION_PARAM = -1001571,
        INSTANCE_STRUCT_USAGE_PARAM = -1001138,
        INSTANCE_LENGTH_PARAM = -1001374,
        INSTANCE_FREE_HOST_OFFSET_PARAM = -1001365,
        STRING_ANNOTATION_SYMBOL_SHOW_PARAM = -1010104,
        HOST_AREA_COMPUTED = -1012805,
        CURVE_ELEM_LENGTH = -1004005,
        DIM_STYLE_BASED_ON = -1006619
    }

    /// <summary>
    /// What a wall type is for.
    /// </summary>
    public enum WallFunction
    {
        Interior = 0,
        Exterior = 1,
        Foundation = 2,
        Retaining = 3,
        Soffit = 4,
        Coreshaft = 5
    }

    /// <summary>
    /// An identifier of a data type or parameter group; equal when their type ids are.
    /// </summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty)
        {
        }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is object && other.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);

        public override string ToString() => TypeId;

        public bool Empty() => TypeId.Length == 0;
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId AdskModelProperties => new ForgeTypeId("autodesk.parameter.group:adskModelProperties-1.0.0");
        public static ForgeTypeId Geometry => new ForgeTypeId("autodesk.parameter.group:geometry-1.0.0");
        public static ForgeTypeId Data => new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
        public static ForgeTypeId General => new ForgeTypeId("autodesk.parameter.group:general-1.0.0");
        public static ForgeTypeId IdentityData => new ForgeTypeId("autodesk.parameter.group:identityData-1.0.0");
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Number => new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId Area => new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Angle => new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static ForgeTypeId Volume => new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId Custom => new ForgeTypeId("autodesk.spec:custom-1.0.0");

        public static class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        public static class Int
        {
            public static ForgeTypeId Integer => new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
        }

        public static class String
        {
            public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
        }

        public static ForgeTypeId Reference => new ForgeTypeId("autodesk.spec:spec.reference-1.0.0");
    }

    /// <summary>
    /// A parameter's name, data type and group.
    /// </summary>
    public class Definition
    {
        private readonly ForgeTypeId _dataType;
        private readonly ForgeTypeId _group;

        internal Definition(string name, ForgeTypeId dataType, ForgeTypeId group)
        {
            Name = name;
            _dataType = dataType;
            _group = group ?? new ForgeTypeId(string.Empty);
        }

        public string Name { get; }

        public ForgeTypeId GetDataType() => _dataType;

        public ForgeTypeId GetGroupTypeId() => _group;
    }

    /// <summary>
    /// The definition of an element's parameter: built in, or (INVALID) a project or shared parameter.
    /// </summary>
    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ForgeTypeId dataType, ForgeTypeId group, BuiltInParameter builtInParameter)
            : base(name, dataType, group)
        {
            BuiltInParameter = builtInParameter;
        }

        public BuiltInParameter BuiltInParameter { get; }

        /// <summary>
        /// Whether the user sees the parameter: a shared parameter's definition says so.
        /// </summary>
        public bool Visible { get; internal set; } = true;
    }

    /// <summary>
    /// A value of an element. Setting a read-only parameter throws; a value of another storage type is refused.
    /// </summary>
    public partial class Parameter
    {
        /// <summary>
        /// Project and shared parameters take their ids from this counter, counting up from 1
        /// across all such parameters. In Revit, such a parameter's id is instead the id of its
        /// parameter element in the document.
        /// </summary>
        private static int _nextId = 1;
        private object _value;

        /// <summary>
        /// Host side: a project or shared parameter; its storage type follows the value (double, int, string or
        /// ElementId). Its data type is given, or follows the storage type.
        /// </summary>
        public Parameter(string name, object value, ForgeTypeId group = null, ForgeTypeId dataType = null)
            : this(new ElementId(_nextId++), name, value, group, dataType)
        {
        }

        /// <summary>
        /// Host side: a built-in parameter, named by the host's label of it.
        /// </summary>
        public Parameter(BuiltInParameter builtInParameter, object value, ForgeTypeId group = null, ForgeTypeId dataType = null)
            : this(new ElementId((int)builtInParameter), LabelUtils.GetLabelFor(builtInParameter), value, group, dataType)
        {
        }

        private Parameter(ElementId id, string name, object value, ForgeTypeId group, ForgeTypeId dataType)
        {
            Id = id;
            _value = value;
            StorageType = value is double ? StorageType.Double : value is int ? StorageType.Integer : value is string ? StorageType.String : value is ElementId ? StorageType.ElementId : StorageType.None;
            Definition = new InternalDefinition(name, dataType ?? DefaultDataType(StorageType), group, Enum.IsDefined(typeof(BuiltInParameter), id.IntegerValue) ? (BuiltInParameter)id.IntegerValue : BuiltInParameter.INVALID);
        }

        public ElementId Id { get; }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public Element Element { get; internal set; }

        /// <summary>
        /// Host side.
        /// </summary>
        public bool IsShared { get; set; }

        /// <summary>
        /// Host side.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Host side.
        /// </summary>
        public bool UserModifiable { get; set; } = true;

        public bool HasValue => _value != null;

        public double AsDouble() => _value is double d ? d : 0;

        public int AsInteger() => _value is int i ? i : 0;

        public string AsString() => _value as string;

        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// The value as the host shows it: a measurable value in the document's units, an element id by the name of
        /// its element.
        /// </summary>
        public string AsValueString()
        {
            var document = Element?.Document;
            if (_value is double d)
                return document != null && UnitUtils.IsMeasurableSpec(Definition.GetDataType()) ? UnitFormatUtils.Format(document.GetUnits(), Definition.GetDataType(), d, false) : d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (_value is ElementId id)
                return document?.GetElement(id)?.Name;
            return _value?.ToString();
        }

        public bool Set(double value) => SetValue(StorageType.Double, value);

        public bool Set(int value) => SetValue(StorageType.Integer, value);

        public bool Set(string value) => SetValue(StorageType.String, value);

        public bool Set(ElementId value) => SetValue(StorageType.ElementId, value);

        private bool SetValue(StorageType storageType, object value)
        {
            if (IsReadOnly)
                throw new Exceptions.InvalidOperationException($"The parameter '{Definition.Name}' is read-only.");
            if (storageType != StorageType)
                return false;
            _value = value;
            return true;
        }

        private static ForgeTypeId DefaultDataType(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Double: return SpecTypeId.Number;
                case StorageType.Integer: return SpecTypeId.Int.Integer;
                case StorageType.String: return SpecTypeId.String.Text;
                default: return SpecTypeId.Reference;
            }
        }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters)
        {
            _parameters = parameters.ToList();
        }

        public int Size => _parameters.Count;

        public IEnumerator GetEnumerator() => _parameters.GetEnumerator();
    }

    /// <summary>
    /// The host's English labels.
    /// </summary>
    public static partial class LabelUtils
    {
        private static readonly Dictionary<BuiltInParameter, string> Labels = new Dictionary<BuiltInParameter, string>()
        {
            { BuiltInParameter.HOST_ID_PARAM, "Host Id" },
            { BuiltInParameter.SYMBOL_NAME_PARAM, "Type Name" },
            { BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, "Host" },
            { BuiltInParameter.LEADER_OFFSET_SHEET, "Leader/Border Offset" },
            { BuiltInParameter.ROOM_DEPARTMENT, "Department" },
            { BuiltInParameter.BASEPOINT_EASTWEST_PARAM, "E/W" },
            { BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM, "N/S" },
            { BuiltInParameter.BASEPOINT_ELEVATION_PARAM, "Elev" },
            { BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH, "Cut Length" },
            { BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM, "Cantilever" },
            { BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "Diameter" },
            { BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "Width" },
            { BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "Height" },
            { BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, "Insulation Thickness" },
            { BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, "Width" },
            { BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, "Height" },
            { BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM, "Outside Diameter" },
            { BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, "Outside Diameter" },
            { BuiltInParameter.RBS_PIPE_SLOPE, "Slope" },
            { BuiltInParameter.ID_PARAM, "Id" },
            { BuiltInParameter.ELEM_FAMILY_PARAM, "Family" },
            { BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Family Name" },
            { BuiltInParameter.ELEM_CATEGORY_PARAM, "Category" },
            { BuiltInParameter.FAMILY_STRUCT_MATERIAL_TYPE, "Material for Model Behavior" },
            { BuiltInParameter.ROOM_NAME, "Name" },
            { BuiltInParameter.ROOM_NUMBER, "Number" },
            { BuiltInParameter.SPACE_ZONE_NAME, "Zone" },
            { BuiltInParameter.ALL_MODEL_MARK, "Mark" },
            { BuiltInParameter.FUNCTION_PARAM, "Function" },
            { BuiltInParameter.INSTANCE_STRUCT_USAGE_PARAM, "Structural Usage" },
            { BuiltInParameter.INSTANCE_LENGTH_PARAM, "Length" },
            { BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, "Offset from Host" }
        };

        private static readonly Dictionary<string, string> SpecLabels = new Dictionary<string, string>()
        {
            { SpecTypeId.Length.TypeId, "Length" },
            { SpecTypeId.Number.TypeId, "Number" },
            { SpecTypeId.String.Text.TypeId, "Text" }
        };

        public static string GetLabelFor(BuiltInParameter builtInParameter)
        {
            // An id without an entry, such as STRUCTURAL_SECTION_COMMON_WIDTH, gives its enum name
            // in this stub. Revit gives a label for every built-in parameter, in the language of
            // the session rather than always English.
            return Labels.TryGetValue(builtInParameter, out var label) ? label : builtInParameter.ToString();
        }

        public static string GetLabelForSpec(ForgeTypeId specTypeId)
        {
            // Only Length, Number and Text have labels in this stub, so Area, Angle, Volume and
            // the other specs throw here. Revit returns a label for each of these specs.
            return SpecLabels.TryGetValue(specTypeId.TypeId, out var label) ? label : throw new Exceptions.ArgumentException($"'{specTypeId}' is not a spec.");
        }
    }
}
