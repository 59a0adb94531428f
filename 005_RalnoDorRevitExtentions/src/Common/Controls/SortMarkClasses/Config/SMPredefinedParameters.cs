/*
 * Builds the fixed set of parameters a sort mark configuration offers, each held in a public field
 * and created by one of three static factories. New makes a parameter with an empty ForgeTypeId
 * and uses the one storage type for both storage and display. Calculated narrows New to instance
 * values keyed by a "BID_" internal name. BuiltIn wraps a Revit BuiltInParameter, taking its enum
 * name as the internal name and Revit's label as the display name. Field initializers run per
 * instance, so every SMPredefinedParameters holds its own SMParameter objects.
 */
using Autodesk.Revit.DB;
using Source = RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config.SMParameter.ParameterSource;
using Storage = RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config.SMParameter.ParameterStorageType;
using Type = RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config.SMParameter.ParameterType;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// The parameters a configuration offers besides the elements' own: the sort mark parameter written, the mark's
    /// number parts, values computed from the element (level, position, room, model lines), and built-in parameters
    /// of the element, its type, family, host and space.
    /// </summary>
    public class SMPredefinedParameters
    {
        #region Written and mark parts

        /// <summary>
        /// The instance parameter the mark is written to; its name is set by the configuration.
        /// </summary>
        public SMParameter ParameterSortMark = New(Type.Parameter, Source.Instance, Storage.String, "", "Sort Mark");
        /// <summary>
        /// The mark's number parts are calculated integers, not read from a stored parameter of the
        /// element.
        /// </summary>
        public SMParameter ParameterSortMarkNumber = Calculated(Storage.Integer, "BID_SortMark:Number", "Number");
        public SMParameter ParameterSortMarkSubNumber = Calculated(Storage.Integer, "BID_SortMark:SubNumber", "Sub Number");

        #endregion Written and mark parts

        #region Calculated

        /// <summary>
        /// The level is offered in three storage types: its name as a string, its number as an
        /// integer and its elevation as a double.
        /// </summary>
        public SMParameter ParameterLevelName = Calculated(Storage.String, "BID_Level:Name", "Level Name");
        public SMParameter ParameterLevelNumber = Calculated(Storage.Integer, "BID_Level:Number", "Level Number");
        public SMParameter ParameterLevelElevation = Calculated(Storage.Double, "BID_Level:Elevation", "Level Elevation");
        public SMParameter ParameterHostLevel = Calculated(Storage.String, "BID_Host:Level", "Host Level");
        /// <summary>
        /// Positions are stored as strings, unlike the level elevation; each axis also has a minus
        /// variant whose internal name carries a "-", as in "BID_Position:-X".
        /// </summary>
        public SMParameter ParameterPositionX = Calculated(Storage.String, "BID_Position:X", "Position X");
        public SMParameter ParameterPositionMinusX = Calculated(Storage.String, "BID_Position:-X", "Position -X");
        public SMParameter ParameterPositionY = Calculated(Storage.String, "BID_Position:Y", "Position Y");
        public SMParameter ParameterPositionMinusY = Calculated(Storage.String, "BID_Position:-Y", "Position -Y");
        public SMParameter ParameterPositionZ = Calculated(Storage.String, "BID_Position:Z", "Position Z");
        public SMParameter ParameterPositionMinusZ = Calculated(Storage.String, "BID_Position:-Z", "Position -Z");
        public SMParameter ParameterByModelLines = Calculated(Storage.String, "BID_ModelLines", "By Model Lines");
        public SMParameter ParameterElementUniqueId = Calculated(Storage.String, "BID_Element:UniqueId", "Unique Id");
        /// <summary>
        /// From- and to-room values are separate parameters from the element's own room number and
        /// name.
        /// </summary>
        public SMParameter ParameterRoomId = Calculated(Storage.String, "BID_Room:Id", "Room Id");
        public SMParameter ParameterRoomNumber = Calculated(Storage.String, "BID_Room:Number", "Room Number");
        public SMParameter ParameterRoomName = Calculated(Storage.String, "BID_Room:Name", "Room Name");
        public SMParameter ParameterFromRoomNumber = Calculated(Storage.String, "BID_FromRoom:Number", "From Room: Number");
        public SMParameter ParameterFromRoomName = Calculated(Storage.String, "BID_FromRoom:Name", "From Room: Name");
        public SMParameter ParameterToRoomNumber = Calculated(Storage.String, "BID_ToRoom:Number", "To Room: Number");
        public SMParameter ParameterToRoomName = Calculated(Storage.String, "BID_ToRoom:Name", "To Room: Name");

        #endregion Calculated

        #region Built-in

        /// <summary>
        /// Marked through the configuration's enums: the family's structural material, the instance's structural
        /// usage, the wall type's function.
        /// </summary>
        public SMParameter ParameterStructuralMaterialType = BuiltIn(Source.Family, Storage.Integer, Storage.String, (BuiltInParameter)(-1001550));
        /// <summary>
        /// Usage is read from the instance and function from the type; both are stored as integers
        /// but displayed as strings, the names their SMEnums entries give.
        /// </summary>
        public SMParameter ParameterStructuralUsage = BuiltIn(Source.Instance, Storage.Integer, Storage.String, BuiltInParameter.INSTANCE_STRUCT_USAGE_PARAM);
        public SMParameter ParameterFunction = BuiltIn(Source.Type, Storage.Integer, Storage.String, BuiltInParameter.FUNCTION_PARAM);

        /// <summary>
        /// The host family and type names below use these same two built-in parameters and differ
        /// only in the HostType source, so they get the same internal name and label as these.
        /// </summary>
        public SMParameter ParameterFamilyName = BuiltIn(Source.Type, Storage.String, Storage.String, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
        public SMParameter ParameterTypeName = BuiltIn(Source.Type, Storage.String, Storage.String, BuiltInParameter.SYMBOL_NAME_PARAM);
        /// <summary>
        /// Both ids are stored as ElementId but displayed as integers.
        /// </summary>
        public SMParameter ParameterElementId = BuiltIn(Source.Instance, Storage.ElementId, Storage.Integer, BuiltInParameter.ID_PARAM);
        public SMParameter ParameterInstanceLenght = BuiltIn(Source.Instance, Storage.Double, Storage.Double, BuiltInParameter.INSTANCE_LENGTH_PARAM);
        public SMParameter ParameterHostFamilyName = BuiltIn(Source.HostType, Storage.String, Storage.String, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
        public SMParameter ParameterHostTypeName = BuiltIn(Source.HostType, Storage.String, Storage.String, BuiltInParameter.SYMBOL_NAME_PARAM);
        public SMParameter ParameterHostMark = BuiltIn(Source.Host, Storage.String, Storage.String, BuiltInParameter.ALL_MODEL_MARK);
        public SMParameter ParameterHostOffset = BuiltIn(Source.Instance, Storage.Double, Storage.Double, BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM);
        public SMParameter ParameterHostElementId = BuiltIn(Source.Instance, Storage.ElementId, Storage.Integer, BuiltInParameter.HOST_ID_PARAM);
        /// <summary>
        /// Space values use the ROOM_ built-in parameters read through the Space source; they are
        /// distinct from the calculated Room parameters above.
        /// </summary>
        public SMParameter ParameterSpaceName = BuiltIn(Source.Space, Storage.String, Storage.String, BuiltInParameter.ROOM_NAME);
        public SMParameter ParameterSpaceNumber = BuiltIn(Source.Space, Storage.String, Storage.String, BuiltInParameter.ROOM_NUMBER);
        public SMParameter ParameterSpaceZoneName = BuiltIn(Source.Space, Storage.String, Storage.String, BuiltInParameter.SPACE_ZONE_NAME);

        #endregion Built-in

        #region Construction

        /// <summary>
        /// Every parameter made here has an empty ForgeTypeId.
        /// </summary>
        private static SMParameter New(Type type, Source source, Storage storageType, string internalName, string displayName)
        {
            // storageType is passed twice, so the display type always equals the storage type.
            return new SMParameter(new ForgeTypeId(), type, source, storageType, storageType, internalName, displayName, false);
        }

        /// <summary>
        /// Calculated parameters always take the Instance source, whatever they describe.
        /// </summary>
        private static SMParameter Calculated(Storage storageType, string internalName, string displayName)
        {
            // The display type equals the storage type because this goes through New.
            return New(Type.Calculated, Source.Instance, storageType, internalName, displayName);
        }

        /// <summary>
        /// Unlike New, the display type is given separately, which lets integer and ElementId
        /// values be shown as strings or integers.
        /// </summary>
        private static SMParameter BuiltIn(Source source, Storage storageType, Storage displayType, BuiltInParameter bip)
        {
            // The internal name is the enum's name, such as "FUNCTION_PARAM", and the display name
            // is LabelUtils' label for it; BIP is set by the object initializer after
            // construction.
            return new SMParameter(new ForgeTypeId(), Type.BuildInParameter, source, storageType, displayType, bip.ToString(), LabelUtils.GetLabelFor(bip), false) { BIP = bip };
        }

        #endregion Construction
    }
}
