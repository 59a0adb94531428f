/*
 * Reads one sort-and-mark parameter (SMParameter) from a Revit element and returns a value for
 * sorting or marking. GetParameterValue first uses param.Source to pick the element that carries
 * the value: the element itself, its type, family, host, host type or space. It then does one of
 * these: hands the original element to the parameter's ValueProvider, turns an integer into a
 * short mark through config.Enums, reads and normalizes the stored value, or computes a position,
 * level, room or model-line value. The constructor's element list is used only to build
 * config.SortCurves on demand.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using RalnoDor.Common.ValueProviders;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.UnitUtilities;
using System;
using System.Collections.Generic;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers
{
    public class SMParameterReader
    {
        /// <summary>
        /// Elements passed to config.PickSortCurves the first time the model-lines parameter is
        /// read while config.SortCurves is null. The reader keeps the reference as given.
        /// </summary>
        private List<Element> _elements;

        public SMParameterReader(List<Element> elements)
        {
            _elements = elements;
        }

        /// <summary>
        /// Same lookup as GetParameterValue, but a null result becomes DBNull.Value.
        /// SMParameterWriter.SetParameterValueFromDBValue treats DBNull as a request to clear the
        /// parameter.
        /// </summary>
        public object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            var val = GetParameterValue(element, param, config, linkedDocuments);
            return val ?? DBNull.Value;
        }

        /// <summary>
        /// Returns null when the source element, the Revit parameter or a computed value cannot be
        /// found. Otherwise the result type depends on the branch: a mark string, an int, a rounded
        /// double, a formatted length string, or whatever the level and room helpers return.
        /// </summary>
        public object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
        {
            // e is the element whose parameter is read. element stays the original, and the value
            // provider, the wall-function check and every calculated parameter use it.
            Element e = null;
            var isSharedParameter = false;

            switch (param.Source)
            {
                case SMParameter.ParameterSource.Instance:
                case SMParameter.ParameterSource.InstanceShared:
                    e = element;
                    isSharedParameter = param.Source == SMParameter.ParameterSource.InstanceShared;
                    break;
                case SMParameter.ParameterSource.Type:
                case SMParameter.ParameterSource.TypeShared:
                    e = ElementInfoUtils.GetObjectTypeAsElement(element);
                    isSharedParameter = param.Source == SMParameter.ParameterSource.TypeShared;
                    break;
                case SMParameter.ParameterSource.Family:

                    // The family is reached only through a FamilyInstance with a Symbol. Any other
                    // element leaves e null, so the method returns null.
                    if (element is FamilyInstance)
                    {
                        var fi = element as FamilyInstance;
                        if (fi.Symbol != null)
                        {
                            e = fi.Symbol.Family;
                        }
                    }
                    break;
                case SMParameter.ParameterSource.Host:
                    // A null HostElement leaves e null, and the whole lookup then returns null.
                    e = ElementInfoCS.GetHostData(element).HostElement;
                    break;
                case SMParameter.ParameterSource.HostType:

                    var ei = ElementInfoCS.GetHostData(element);
                    if (ei.HostElement != null)
                    {
                        e = ElementInfoUtils.GetObjectTypeAsElement(ei.HostElement);
                    }
                    break;
                case SMParameter.ParameterSource.Space:
                    e = new ElementInfoCS(element, true).Space;

                    break;
                default:
                    break;
            }

            // This check runs before the value provider and the calculated branch. So even a
            // calculated parameter, such as a position, returns null when its Source cannot
            // resolve, for example a Host source on an unhosted element.
            if (e == null)
            {
                return null;
            }


            // The provider receives the original element, not e, so a Type-source parameter still
            // hands it the instance.
            if (param.ValueProvider != null)
            {
                return param.ValueProvider.Provide(element);
            }

            // Configurable parameters are read as enum indices. Only Parameter and
            // BuildInParameter types with Integer storage produce a mark, other storage types
            // return null, and other parameter types leave the switch and reach the final return
            // null.
            if (config.IsConfigurableParameter(param))
            {

                switch (param.Type)
                {
                    case SMParameter.ParameterType.Parameter:
                    case SMParameter.ParameterType.BuildInParameter:
                        Parameter p = null;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.Parameter:
                                // Looks the parameter up by InternalName, among shared or project
                                // parameters as the source variant chose.
                                p = ParameterUtilsAc.GetParameterProjectOrShared(e, param.InternalName, isSharedParameter);
                                break;
                            case SMParameter.ParameterType.BuildInParameter:
                                // InternalName must be a BuiltInParameter enum name. Enum.Parse
                                // throws otherwise, and nothing in this method catches it, so the
                                // exception reaches the caller.
                                BuiltInParameter bip = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                                p = ParameterUtilsAc.GetParameter(e, bip);
                                break;
                            default:
                                break;
                        }
                        if (p == null)
                        {
                            return null;
                        }

                        var value = 0;
                        if (param.StorageType == SMParameter.ParameterStorageType.Integer)
                        {
                            value = p.AsInteger();
                        }
                        else
                        {
                            return null;
                        }

                        var mark = "";

                        // For wall subnumbering, a boolean built-in parameter of the original
                        // element, cast from a numeric id, chooses between the two
                        // SMEnumWallFunction tables: true reads Marks, false reads
                        // MarksNonBearing. If the enum entry is not an SMEnumWallFunction or any
                        // lookup throws, the exception is swallowed and the empty mark is
                        // returned.
                        if (config.NumberingType == SMNumberingType.WallSubnumberingAndMarking)
                        {
                            try
                            {
                                var wallFunction = ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(element, (BuiltInParameter)(-1001596));
                                var z = (SMEnumWallFunction)config.Enums[param.ID()];
                                mark = wallFunction ? z.Marks[Convert.ToInt32(value)] : z.MarksNonBearing[Convert.ToInt32(value)];
                            }
                            catch
                            {

                            }
                        }
                        else
                        {


                            // Other numbering types read Marks of the configured enum without a
                            // try block, so a failing lookup reaches the caller. Example: the
                            // integer 2 returns Marks[2].
                            mark = config.Enums[param.ID()].Marks[Convert.ToInt32(value)];

                        }
                        return mark;


                }
            }
            else
            {
                switch (param.Type)
                {
                    case SMParameter.ParameterType.Parameter:
                    case SMParameter.ParameterType.BuildInParameter:
                        Parameter p = null;
                        switch (param.Type)
                        {
                            case SMParameter.ParameterType.Parameter:
                                p = ParameterUtilsAc.GetParameterProjectOrShared(e, param.InternalName, isSharedParameter);
                                break;
                            case SMParameter.ParameterType.BuildInParameter:
                                BuiltInParameter bip = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName);
                                p = ParameterUtilsAc.GetParameter(e, bip);
                                break;
                            default:
                                break;
                        }

                        if (p == null)
                        {
                            return null;
                        }

                        switch (param.StorageType)
                        {
                            // Doubles are converted out of internal units, with project unit
                            // rounding when config.UseProjectUnitRounding is set and with
                            // To_Parameter_Dut otherwise. They are then rounded with Math.Round's
                            // default midpoint-to-even rule. Volumes keep 11 decimals and
                            // everything else keeps 3, so 1.23456 becomes 1.235.
                            case SMParameter.ParameterStorageType.Double:

                                if (p.Definition.GetDataType() == SpecTypeId.Volume)
                                {
                                    // 0.16666666665999999 -->  0.1666666667

                                    if (config.UseProjectUnitRounding)
                                    {

                                        return Math.Round(MyUnit.CovertFromApiWithRounding(p, true), 11);
                                    }
                                    return Math.Round(p.AsDouble().To_Parameter_Dut(p), 11);
                                }


                                if (config.UseProjectUnitRounding)
                                {
                                    return Math.Round(MyUnit.CovertFromApiWithRounding(p, true), 3);
                                }
                                return Math.Round(p.AsDouble().To_Parameter_Dut(p), 3);

                            case SMParameter.ParameterStorageType.Integer:
                                // Two specific integer built-in parameters, matched by numeric id
                                // through param.BIP, return their display text from AsValueString.
                                // For them the result is a string instead of an int.
                                if (param.BIP == (BuiltInParameter)(-1002053))
                                {
                                    return p.AsValueString();
                                }
                                else if (param.BIP == (BuiltInParameter)(-1001006))
                                {
                                    return p.AsValueString();
                                }

                                return p.AsInteger();
                            case SMParameter.ParameterStorageType.String:
                                return p.AsString();


                            // ElementId parameters follow DisplayType. Integer gives the raw id
                            // number. String gives the name of the referenced element in the same
                            // document, or an empty string when it is not found. Any other
                            // DisplayType, and any storage type not listed, ends in the final
                            // return null.
                            case SMParameter.ParameterStorageType.ElementId:


                                switch (param.DisplayType)
                                {
                                    case SMParameter.ParameterStorageType.Integer:
                                        return p.AsElementId().IntegerValue;
                                    case SMParameter.ParameterStorageType.String:
                                        var anElement = CollectorUtils.GetElement(element.Document, p.AsElementId());
                                        if (anElement != null)
                                        {
                                            return anElement.Name;
                                        }
                                        return "";

                                }
                                break;
                        }
                        break;
                    case SMParameter.ParameterType.Calculated:

                        // Calculated parameters are recognized by comparing param with the
                        // predefined parameter objects in config.PredefinedParameters, one branch
                        // per kind.
                        if (param == config.PredefinedParameters.ParameterPositionMinusZ ||
                            param == config.PredefinedParameters.ParameterPositionX ||
                            param == config.PredefinedParameters.ParameterPositionMinusX ||
                            param == config.PredefinedParameters.ParameterPositionY ||
                            param == config.PredefinedParameters.ParameterPositionMinusY ||
                            param == config.PredefinedParameters.ParameterPositionZ)
                        {
                            var location = GetElementSortPoint(element, param, config);

                            if (location == null)
                            {
                                return null;
                            }


                            // The signed coordinate is returned as a length string in the
                            // document's visible units, unlike GetElementSortPoint, which returns
                            // the raw coordinate.
                            return MyUnit.ConvertLengthFromApiToVisibleStringValue(location.Value, element.Document);
                        }
                        else if (param == config.PredefinedParameters.ParameterByModelLines)
                        {
                            // Sort curves are built lazily from the constructor's element list.
                            // While config.SortCurves stays non-null, later calls reuse them,
                            // including calls from other readers that share the config.
                            if (config.SortCurves == null)
                            {
                                config.PickSortCurves(_elements);
                            }
                            var retVal = config.GetPickSortCurvesDataMark(element);
                            return retVal;
                        }
                        else if (param == config.PredefinedParameters.ParameterHostLevel)
                        {
                            // Reads the level of the host element through ElementInfoCS. An
                            // element without a host yields null.
                            var foundHost = ElementInfoCS.GetHostElement(element);
                            if (foundHost != null)
                            {
                                var ei = new ElementInfoCS(foundHost, true);
                                return ei.Level;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterLevelName)
                        {

                            try
                            {
                                // Assembly instances are flagged to the level lookup. Any
                                // exception exits the switch and yields null.
                                return LevelUtils.GetLevelName(element, element is AssemblyInstance);
                            }
                            catch (Exception)
                            {
                                break;
                            }



                        }
                        else if (param == config.PredefinedParameters.ParameterLevelNumber)
                        {
                            // The level number is the last run of digits and minus signs in the
                            // level name. Reading from the end, characters are prepended until a
                            // non-matching character follows at least one match. "Level 03" gives
                            // 3, "B-1" gives -1 and "2NP" gives 2. "1-2", or a name without
                            // digits, fails Int32.TryParse and returns null.
                            try
                            {
                                var levelName = LevelUtils.GetLevelName(element, element is AssemblyInstance);
                                if (levelName != null)
                                {
                                    var res = "";
                                    var foundDigit = false;

                                    for (var i = levelName.Length - 1; i >= 0; i--)
                                    {

                                        var c = levelName[i];
                                        if (char.IsNumber(c) || c == '-')
                                        {
                                            res = c.ToString() + res;
                                            foundDigit = true;
                                        }
                                        else
                                        {
                                            if (foundDigit)
                                            {
                                                break;
                                            }
                                        }

                                    }

                                    var result = 0;
                                    if (Int32.TryParse(res, out result))
                                    {
                                        return result;
                                    }
                                    return null;


                                }
                            }
                            catch (Exception)
                            {

                            }

                        }
                        else if (param == config.PredefinedParameters.ParameterElementUniqueId)
                        {
                            try
                            {
                                return element.UniqueId;

                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterLevelElevation)
                        {
                            try
                            {
                                var levelName = LevelUtils.GetLevel(element, element is AssemblyInstance);
                                if (levelName != null)
                                {
                                    // Takes the elevation of the element's level, converts it to
                                    // the document's length units and rounds it to 2 decimals. No
                                    // level, or an exception, yields null.
                                    return Math.Round(levelName.Elevation.Document_Length_DUT_FromApi(levelName.Document), 2);
                                }


                            }
                            catch (Exception)
                            {

                            }

                        }
                        else if (param == config.PredefinedParameters.ParameterRoomName ||
                                 param == config.PredefinedParameters.ParameterRoomNumber ||
                              param == config.PredefinedParameters.ParameterRoomId)
                        {

                            // Room values come first from ElementInfoCS.GetRoom, which also
                            // searches the linked documents. A space is used only when no room is
                            // found: a Space element itself, a FamilyInstance's space, or for an
                            // Area with a point location the space at that point, in the element's
                            // phase when one exists.
                            try
                            {

                                Space space = null;

                                if (element is Space)
                                {
                                    space = element as Space;
                                }

                                if (element is FamilyInstance)
                                {
                                    var fi = element as FamilyInstance;

                                    // FamilyInstance.Space can throw, so its failure is ignored
                                    // and the room lookup below still runs.
                                    try
                                    {
                                        if (fi.Space != null)
                                        {
                                            space = fi.Space;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }


                                if (element is Area)
                                {
                                    if (element.Location is LocationPoint)

                                    {
                                        var phase = PhaseUtils.GetPhase(element);
                                        if (phase != null)
                                        {
                                            space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, phase);
                                        }
                                        else
                                        {
                                            space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
                                        }
                                    }
                                }

                                var room = ElementInfoCS.GetRoom(element, linkedDocuments, false);

                                if (room == null && space != null)
                                {
                                    if (space.Room != null)
                                    {
                                        room = space.Room;
                                    }
                                    else
                                    {
                                        // A space with no room falls back to its own number or
                                        // name parameter, cast from numeric ids. For Room Id
                                        // nothing is returned here, and the method ends with null.
                                        if (param == config.PredefinedParameters.ParameterRoomNumber)
                                        {
                                            var roomParameter = ParameterUtilsAc.GetParameter(space, (BuiltInParameter)(-1114328));
                                            if (roomParameter != null)
                                            {
                                                return roomParameter.AsString();
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterRoomName)
                                        {
                                            var roomParameter = ParameterUtilsAc.GetParameter(space, (BuiltInParameter)(-1114327));
                                            if (roomParameter != null)
                                            {
                                                return roomParameter.AsString();
                                            }
                                        }
                                    }
                                }
                                if (room != null)
                                {
                                    if (param == config.PredefinedParameters.ParameterRoomId)
                                    {
                                        // Room Id is returned as a string, unlike the integer form
                                        // of ElementId parameters.
                                        return room.Id.IntegerValue.ToString();
                                    }
                                    else if (param == config.PredefinedParameters.ParameterRoomNumber)
                                    {
                                        var roomParameter = ParameterUtilsAc.GetParameter(room, BuiltInParameter.ROOM_NUMBER);
                                        if (roomParameter != null)
                                        {
                                            return roomParameter.AsString();
                                        }
                                    }
                                    else if (param == config.PredefinedParameters.ParameterRoomName)
                                    {
                                        var roomParameter = ParameterUtilsAc.GetParameter(room, BuiltInParameter.ROOM_NAME);
                                        if (roomParameter != null)
                                        {
                                            return roomParameter.AsString();
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                        else if (param == config.PredefinedParameters.ParameterToRoomName ||
                                 param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                 param == config.PredefinedParameters.ParameterFromRoomName ||
                                 param == config.PredefinedParameters.ParameterToRoomNumber)
                        {
                            // From and To room values apply only to family instances and use the
                            // instance's phase from PhaseUtils.GetPhase. The room's number or name
                            // parameter is then returned. Any other element, a missing room or an
                            // exception gives null.
                            try
                            {
                                if (element is FamilyInstance)
                                {
                                    var fi = element as FamilyInstance;
                                    Autodesk.Revit.DB.Architecture.Room room = null;
                                    var phase = PhaseUtils.GetPhase(fi);
                                    if (param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                        param == config.PredefinedParameters.ParameterFromRoomName)
                                    {
                                        room = fi.get_FromRoom(phase);
                                    }
                                    if (param == config.PredefinedParameters.ParameterToRoomNumber ||
                                        param == config.PredefinedParameters.ParameterToRoomName)
                                    {
                                        room = fi.get_ToRoom(phase);
                                    }

                                    if (room != null)
                                    {
                                        if (param == config.PredefinedParameters.ParameterFromRoomNumber ||
                                              param == config.PredefinedParameters.ParameterToRoomNumber)
                                        {
                                            var roomParameter = ParameterUtilsAc.GetParameter(room, BuiltInParameter.ROOM_NUMBER);
                                            if (roomParameter != null)
                                            {
                                                return roomParameter.AsString();
                                            }
                                        }
                                        else if (param == config.PredefinedParameters.ParameterFromRoomName ||
                                                 param == config.PredefinedParameters.ParameterToRoomName)
                                        {
                                            var roomParameter = ParameterUtilsAc.GetParameter(room, BuiltInParameter.ROOM_NAME);
                                            if (roomParameter != null)
                                            {
                                                return roomParameter.AsString();
                                            }
                                        }
                                    }
                                }


                            }
                            catch (Exception)
                            {

                            }
                        }


                        // Every calculated branch that did not return ends here and yields null.
                        break;
                }
            }
            // Reached for unknown parameter types, unhandled storage or display types, and
            // calculated values that were not found.
            return null;
        }

        /// <summary>
        /// Vrati pouze souradnici elementu bez ohledu na konfiguraci
        /// </summary>

        public static double? GetElementSortPoint(Element element, SMParameter param, SMConfig config)
        {

            // Returns the single signed coordinate named by param, and Minus variants flip the
            // sign: the point (3, -4, 5) with the minus Y parameter gives 4. The result is null
            // only when the element has no point or curve location. A param that is not a position
            // parameter gives 0.0.
            XYZ point = GetElementLocationPoint(element);
            if (point == null)
            {
                return null;
            }
            var position = 0.0;

            if (param == config.PredefinedParameters.ParameterPositionX)
            {
                position = point.X;
            }
            else if (param == config.PredefinedParameters.ParameterPositionMinusX)
            {
                position = -point.X;
            }
            else if (param == config.PredefinedParameters.ParameterPositionY)
            {
                position = point.Y;
            }
            else if (param == config.PredefinedParameters.ParameterPositionMinusY)
            {
                position = -point.Y;
            }
            else if (param == config.PredefinedParameters.ParameterPositionZ)
            {
                position = point.Z;
            }
            else if (param == config.PredefinedParameters.ParameterPositionMinusZ)
            {
                position = -point.Z;
            }

            return position;
        }

        private static XYZ GetElementLocationPoint(Element element)
        {
            // A point location gives its point, and a curve location gives the curve end with
            // index 0 from CurveUtils.GetEndPoint. Other location kinds, or no location, give
            // null. The element must not be null, because its Location is read directly.
            XYZ point = null;
            if (element.Location != null)
            {
                if (element.Location is LocationPoint)
                {
                    point = (element.Location as LocationPoint).Point;
                }
                else if (element.Location is LocationCurve)
                {
                    point = CurveUtils.GetEndPoint((element.Location as LocationCurve).Curve, 0);
                }
            }

            return point;
        }

        public static XYZ GetElementPointForSorting(Element element, SMParameter param, SMConfig config)
        {
            XYZ point = GetElementLocationPoint(element);
            return GetElementPointForSortingByConfig(point, param, config);
        }

        public static XYZ GetElementPointForSortingByConfig(XYZ point, SMParameter param, SMConfig config)
        {
            // Keeps only the axis chosen by param, zeroes the others and flips the sign for Minus
            // variants: (3, -4, 5) with the minus Y parameter gives (0, 4, 0). A null point or a
            // non-position param returns XYZ.Zero, the same value as a point at the origin.
            var location = XYZ.Zero;

            if (point != null)
            {
                if (param == config.PredefinedParameters.ParameterPositionX)
                {
                    location = new XYZ(point.X, 0, 0);
                }
                else if (param == config.PredefinedParameters.ParameterPositionMinusX)
                {
                    location = new XYZ(-point.X, 0, 0);
                }
                else if (param == config.PredefinedParameters.ParameterPositionY)
                {
                    location = new XYZ(0, point.Y, 0);
                }
                else if (param == config.PredefinedParameters.ParameterPositionMinusY)
                {
                    location = new XYZ(0, -point.Y, 0);
                }
                else if (param == config.PredefinedParameters.ParameterPositionZ)
                {
                    location = new XYZ(0, 0, point.Z);
                }
                else if (param == config.PredefinedParameters.ParameterPositionMinusZ)
                {
                    location = new XYZ(0, 0, -point.Z);
                }


            }
            return location;
        }
    }
}
