/*
 * Wraps a Revit family instance and its location curve as one CNC member, reads its instance and
 * type parameters, and turns each joint with another member into (distance along the member,
 * command code) pairs. Create builds a member from an instance and moves thin members' lines by
 * their face offset. CollectLengheningData reads the lengthen parameters into the lengthened line,
 * length and end-point fields. GetCncCommandCodes is called with one connected member at a time,
 * together with the lengthened length and end points. It sends each command of the connection type
 * to the AddAndIfNeededRecalulate helpers, which append to one shared result list that is then
 * sorted and stripped of blank codes. The Tag string also marks rotated, off-centre members, and
 * that mark changes how every offset getter answers.
 */
using RalnoDor.ElementExtentions.StorageClasses.CNC.DataClasses;
using RalnoDor.ElementExtentions.StorageClasses.CNC.DataClasses.Connections;
using RalnoDor.ElementUtils;
using RalnoDor.ElementUtils.StorageClasses;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RalnoDor.ElementExtentions.StorageClasses.CNC
{
    /// <summary>
    /// Klasa reprezentujaca element cnc
    /// </summary>
    public class CNCElement : FamilyInstanceCurve
    {
        /// <summary>
        /// Leaves every field at its default. A public parameterless constructor is what
        /// XmlSerializer needs to rebuild an instance.
        /// </summary>
        public CNCElement() { }

        /// <summary>
        /// Used by Create. ParentElement and PointOfInstance stay null, CncCommandForCode stays
        /// NONE and ExternalCommandCode stays null; GetCncCommandCode tolerates that null through
        /// IsNullOrWhiteSpace.
        /// </summary>
        public CNCElement(FamilyInstance instance, Curve curve, CNCElementType cncElementType, string tag = "")
        {
            InstanceElement = instance;
            CurveOfInstance = curve;
            MemberType = cncElementType;
            Tag = tag;
        }

        /// <summary>
        /// Builds a member that describes one side of a joint. PointOfInstance is the joint point
        /// that GetCncCommandCodes measures against the lengthened ends. CncCommandForCode, or else
        /// externalCncCommandCode, supplies the code when TypeOfConnection is NONE.
        /// </summary>
        public CNCElement(Element parent, FamilyInstance instance, CNCElementType memberType, Curve curve, XYZ point, CncCommand cncCommand, string externalCncCommandCode = "", string tag = "")
        {
            ParentElement = parent;
            MemberType = memberType;
            InstanceElement = instance;
            CurveOfInstance = curve;
            PointOfInstance = point;
            CncCommandForCode = cncCommand;
            ExternalCommandCode = externalCncCommandCode;
            Tag = tag;
        }

        /// <summary>
        /// Read from the instance itself; the parameter helper decides what comes back when the
        /// parameter is absent.
        /// </summary>
        public string FM_SortMark => ParameterUtilsAc.GetParameterValueString(InstanceElement, "FM SortMark");

        /// <summary>
        /// Comes from the type (Symbol), not from the instance.
        /// </summary>
        public string Type_Specification
        {
            get
            {
                // A null InstanceElement throws on the Symbol access; that exception is swallowed
                // and gives the empty string, as a missing symbol does.
                try
                {
                    if (InstanceElement.Symbol != null)
                        return ParameterUtilsAc.GetParameterValueString(InstanceElement.Symbol, "Specification");
                }
                catch
                { }
                return "";
            }
        }

        /// <summary>
        /// Type-level flag. Any failure or a missing symbol reads as false.
        /// </summary>
        public bool Type_Add_Cut_Ends
        {
            get
            {
                try
                {
                    if (InstanceElement.Symbol != null)
                        return ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(InstanceElement.Symbol, "Add Cut Ends");
                }
                catch
                { }
                return false;
            }
        }
        /// <summary>
        /// Reads the flag from the instance, but only when the instance has a type symbol;
        /// otherwise, or on any exception, it is false.
        /// </summary>
        public bool Cut_Start_End
        {
            get
            {
                try
                {
                    if (InstanceElement.Symbol != null)
                        return ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(InstanceElement, "Cut Start End");
                }
                catch
                { }
                return false;
            }
        }
        /// <summary>
        /// Same pattern as Cut_Start_End, for the other end's instance flag.
        /// </summary>
        public bool Cut_End_End
        {
            get
            {
                try
                {

                    if (InstanceElement.Symbol != null)
                        return ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(InstanceElement, "Cut End End");
                }
                catch
                { }
                return false;
            }
        }
        public string FramingMemberType => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Framing Member Type");

        /// <summary>
        /// Host sort mark, looked up under two parameter names.
        /// </summary>
        public string FM_HostMemberSortMark
        {
            get
            {
                string FMHostSortMark = ParameterUtilsAc.GetParameterValueString(InstanceElement, "FM HostMemberSortMark");
                // The second name is tried only when the first is missing or whitespace, so a real
                // value under the first name always wins.
                if (string.IsNullOrWhiteSpace(FMHostSortMark))
                    FMHostSortMark = ParameterUtilsAc.GetParameterValueString(InstanceElement, "FM HostSortMark");
                return FMHostSortMark;
            }
        }

        public string Priority => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Priority");

        public string Pack => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Pack");

        public string CrownName => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Crown Name");

        public string Crown => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Crown");

        public string NumberInCrown => ParameterUtilsAc.GetParameterValueString(InstanceElement, "Number in Crown");

        /// <summary>
        /// Revit's built-in cut length, taken through the not-nullable helper, so a missing value
        /// comes back as that helper's default instead of null.
        /// </summary>
        public double CuttingLenght
        {
            get
            {
                return ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH);
            }
        }

        public double b => BeamUtils.GetBeamB(InstanceElement);

        public double h => BeamUtils.GetBeamH(InstanceElement);

        /// <summary>
        /// Lookup order is instance "CNC Cross-Meas 2", then instance "Cut Depth", then type "Cut
        /// Depth". The first parameter found wins even if its value is zero.
        /// </summary>
        public double Cut_Depth
        {
            get
            {
                Parameter parameter = ParameterUtilsAc.GetParameter(InstanceElement, "CNC Cross-Meas 2");
                if (parameter == null)
                {
                    parameter = ParameterUtilsAc.GetParameter(InstanceElement, "Cut Depth");
                    if (parameter == null && InstanceElement.Symbol != null)
                    {
                        parameter = ParameterUtilsAc.GetParameter(InstanceElement.Symbol, "Cut Depth");
                    }
                }
                if (parameter != null)
                {
                    // AsDouble gives the value in Revit internal units, and no conversion is done
                    // here.
                    return parameter.AsDouble();
                }
                // Returned when none of the three parameters exists.
                return 0;
            }
        }

        /// <summary>
        /// A diameter parameter is preferred, instance before type. If neither exists, a radius
        /// parameter (instance before type) is doubled; for example, a radius of 0.05 gives 0.1. It
        /// is 0 when no parameter exists.
        /// </summary>
        public double Hole_Diameter
        {
            get
            {
                Parameter parameter = ParameterUtilsAc.GetParameter(InstanceElement, "Hole Diameter");
                if (parameter == null && InstanceElement.Symbol != null)
                {
                    parameter = ParameterUtilsAc.GetParameter(InstanceElement.Symbol, "Hole Diameter");
                }
                if (parameter != null)
                {
                    return parameter.AsDouble();
                }
                if (parameter == null)
                {
                    parameter = ParameterUtilsAc.GetParameter(InstanceElement, "Hole Radius");
                    if (parameter == null && InstanceElement.Symbol != null)
                    {
                        parameter = ParameterUtilsAc.GetParameter(InstanceElement.Symbol, "Hole Radius");
                    }
                    if (parameter != null)
                    {
                        // The radius is doubled so callers always get a diameter.
                        return parameter.AsDouble() * 2;
                    }
                }
                return 0;
            }
        }

        public string FamilyAndType => ElementInfoUtils.GetFamilyAndTypeName(InstanceElement);

        /// <summary>
        /// When not NONE, GetCncCommandCode resolves the code through the lookup passed in, and
        /// this takes precedence over ExternalCommandCode.
        /// </summary>
        public CncCommand CncCommandForCode = CncCommand.NONE;

        public string CommandsString = string.Empty;

        public List<string> CommandsForGrouping = new List<string>();

        public List<string> Commands = new List<string>();

        /// <summary>
        /// Same (distance, code) shape as the list GetCncCommandCodes returns.
        /// </summary>
        public List<Tuple<double, string>> RawCommandsAndDistances = new List<Tuple<double, string>>();

        public List<CNCElement> ConnectedElements = new List<CNCElement>();

        public List<Element> ConnectedOtherElements = new List<Element>();

        /// <summary>
        /// Free text, but SetIsRotatatedAndNotInFrameCenter overwrites it with a marker string. Any
        /// caller tag is then lost, and the marker is what IsRotatatedAndNotInFrameCenter tests.
        /// </summary>
        public string Tag;

        public bool IsItersectingMidleWithMiddle;

        public string ExternalCommandCode;

        /// <summary>
        /// IsStud and IsPlate on this value steer the branches of GetCncCommandCodes. StenderPION
        /// selects the wall/floor formula in CollectLengheningData.
        /// </summary>
        public CNCElementType MemberType;

        /// <summary>
        /// Read on the connected member. NONE makes GetCncCommandCodes emit the connected member's
        /// single code; any other value supplies the command lists.
        /// </summary>
        public CncConnectionType TypeOfConnection;

        /// <summary>
        /// When set, its dot product with the connected member's facing decides whether
        /// AddAndIfNeededRecalulateAtEnd divides the cut offset or the face offset by the angle's
        /// sine.
        /// </summary>
        public XYZ VectorFromConnection;

        public bool IsIntersectingEndWithOther;

        /// <summary>
        /// Angle in radians. IsThisConnectedElementsSloped tests it with IsAnglePerpendicular,
        /// IsConnectionPerpendicullar tests it for a near multiple of a right angle, and
        /// AddAndIfNeededRecalulate uses its absolute value as the requested angle.
        /// </summary>
        public double Slope;

        public double BottomSlope;

        public Element ParentElement;

        /// <summary>
        /// bStart and bEnd are the B_Start and B_End parameters that CollectLengheningData
        /// subtracts from the lengthen values.
        /// </summary>
        public double bStart;

        public double bEnd;

        /// <summary>
        /// Lengthen_Start_True, or Lengthen_Start when the first is absent. It is the base of
        /// startLenght.
        /// </summary>
        public double lengthenStart;

        public double lengthenEnd;

        /// <summary>
        /// Stored as half of the Start Flange parameter; zero stays zero.
        /// </summary>
        public double flangeStart;

        public double flangeEnd;

        /// <summary>
        /// shStart and shEnd are the Sh_Start and Sh_End values, also subtracted from the lengthen
        /// values.
        /// </summary>
        public double shStart;
        /// <summary>
        /// End-side counterpart of shStart.
        /// </summary>
        public double shEnd;

        /// <summary>
        /// Signed extension added at the start of the curve; a negative value shortens the member
        /// at that end.
        /// </summary>
        public double startLenght;

        public double endLenght;

        /// <summary>
        /// The location line extended by startLenght and endLenght. It is set only when
        /// CurveOfInstance is not null.
        /// </summary>
        public Line LenghtenedLine;

        public XYZ LenghtenedStartPoint;

        public XYZ LenghtenedEndPoint;

        /// <summary>
        /// Distance between the two lengthened end points, measured after the line is built.
        /// </summary>
        public double LenghtenedLenght;

        /// <summary>
        /// Curve length plus both signed extensions.
        /// </summary>
        public double memberLenght;

        public bool AdditionalCutNeeded;

        public int SortedIndex;

        /// <summary>
        /// Left out of XML serialization by the attribute.
        /// </summary>
        [XmlIgnore] public string dummyString = "0";

        /// <summary>
        /// Returns null when the instance has no location curve. Otherwise it wraps the curve with
        /// the default member type, first moving the line for members whose B is below a fixed
        /// threshold.
        /// </summary>
        public static CNCElement Create(FamilyInstance instance)
        {
            CNCElement result = null;
            // A null curve skips every step below, so callers must handle a null result.
            Curve curve = instance.GetLocationCurveCurve();
             if (curve != null)
            {
                double b = BeamUtils.GetB(instance);
                // Only members thinner than this fixed value get the face-offset move; thicker
                // members keep their location line as it is.
                if (b < 0.032808399)
                {
                    // Read from the instance or from its type.
                    double faceOffset = ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(instance, "Face Offset");
                    double num = 0;
                    XYZ zero = XYZ.Zero;
                    if (faceOffset != 0)
                    {
                        // The move distance is the face offset minus half of B. For example, a
                        // face offset of 0.02 and B of 0.01 give 0.015, and the line moves that
                        // far against FacingOrientation.
                        num = faceOffset - b / 2;
                        zero = instance.FacingOrientation.Negate() * num;
                        // The cast assumes a straight location line.
                        curve = ((curve as Line).MoveLine(zero));
                    }
                }
                // The member type is the enum default, so a caller must set MemberType when it
                // matters, for example for the StenderPION branch of CollectLengheningData.
                result = new CNCElement(instance, curve, default(CNCElementType));
            }
            return result;
        }
        /// <summary>
        /// Collect lengthen in cnc point for this.instanceelement
        /// </summary>
        public void CollectLengheningData(bool isWallFloorExport = false, bool isLogExport = false)
        {
            // The whole body is in one try block. An exception leaves the fields read so far
            // updated and the rest unchanged, and the caller is not told.
            try
            {
                bStart = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "B_Start");
                bEnd = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "B_End");

                bool isStart = false;
                // A Lengthen_Start_True parameter that exists takes precedence. Its presence also
                // sets isStart, so a wall/floor stud uses that value as the extension without
                // subtracting anything.
                if (ParameterUtilsAc.GetParameter(InstanceElement, "Lengthen_Start_True") != null)
                {
                    isStart = true;
                    lengthenStart = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_Start_True");
                }
                else
                    lengthenStart = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_Start");
                bool isEnd = false;
                // Same precedence rule for the end, recorded in isEnd.
                if (ParameterUtilsAc.GetParameter(InstanceElement, "Lengthen_End_True") != null)
                {
                    isEnd = true;
                    lengthenEnd = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_End_True");
                }
                else
                    lengthenEnd = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_End");

                flangeStart = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Start Flange");
                // The flange is halved only when it is non-zero, so the stored flange is half the
                // parameter value.
                if (!flangeStart.IsDoublesEqual(0))
                {
                    flangeStart = flangeStart / 2;
                }
                flangeEnd = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "End Flange");
                if (!flangeEnd.IsDoublesEqual(0))
                {
                    flangeEnd = flangeEnd / 2;
                }

                shStart = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Sh_Start");
                shEnd = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(InstanceElement, "Sh_End");

                // Three formulas. A wall/floor stud takes the _True value as it is, or subtracts
                // Sh and B. Log export also subtracts the stored half flange. All other cases
                // subtract Sh and B with no flange term. For example, lengthen 0.5, Sh 0.1, B 0.05
                // and half flange 0.04 give 0.31 for log export and 0.35 otherwise.
                if (isWallFloorExport && MemberType == CNCElementType.StenderPION)
                {
                    if (isStart)
                        startLenght = lengthenStart;
                    else
                        startLenght = (lengthenStart - shStart - bStart - flangeStart * 0);

                    if (isEnd)
                        endLenght = lengthenEnd;
                    else
                        endLenght = (lengthenEnd - shEnd - bEnd - flangeEnd * 0);
                }
                else if (isLogExport)
                {
                    startLenght = (lengthenStart - shStart - bStart - flangeStart);
                    endLenght = (lengthenEnd - shEnd - bEnd - flangeEnd);
                }
                else
                {
                    startLenght = (lengthenStart - shStart - bStart - flangeStart * 0);
                    endLenght = (lengthenEnd - shEnd - bEnd - flangeEnd * 0);
                }
                
                // Without a curve, the extensions are computed but the lengthened line, points and
                // lengths are left as they were.
                if (CurveOfInstance != null)
                {
                    // For example, a curve of length 10 with startLenght 0.35 and endLenght 0.2
                    // gives memberLenght 10.55.
                    memberLenght = CurveOfInstance.Length + startLenght + endLenght;

                    // The curve is cast to Line. LengthenLine receives the signed start and end
                    // extensions, and the end points of the result are read back for later
                    // distance comparisons.
                    LenghtenedLine = (CurveOfInstance as Line).LengthenLine(startLenght, endLenght);
                    LenghtenedStartPoint = CurveUtils.GetEndPoint(LenghtenedLine, 0);
                    LenghtenedEndPoint = CurveUtils.GetEndPoint(LenghtenedLine, 1);
                    LenghtenedLenght = LenghtenedStartPoint.DistanceTo(LenghtenedEndPoint);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Builds the machine commands that one connected member causes on this member. Positions
        /// are distances along this member's lengthened line. distanceFromStartAPI is the joint's
        /// position, and lengthenedSp and lengthenedEp decide which end the joint is nearer to.
        /// notchOffset and lipCutOffset shift the middle-of-member positions. The result is sorted
        /// ascending, and entries with blank codes are removed.
        /// </summary>
        public List<Tuple<double, string>> GetCncCommandCodes(Func<CncCommand, CncCommandInfo> GetCncCommandInfo, CNCElement connectedMember, double distanceFromStartAPI, double lenthenedLength, XYZ lengthenedSp, XYZ lengthenedEp, double notchOffset, double lipCutOffset, XYZ LeftDirection, XYZ upDirection, CncType cncExportType)
        {
            List<Tuple<double, string>> result = new List<Tuple<double, string>>();
            try
            {
                // A NONE connection carries no command list, so only the connected member's own
                // code is emitted (see the else branch below).
                if (connectedMember.TypeOfConnection != CncConnectionType.NONE)
                {
                    bool isStudWithStudConnection = false;

                    bool memberIsStud = MemberType.IsStud();
                    bool memberIsPlate = MemberType.IsPlate();

                    // For a stud-to-stud joint, this stud is handled like a plate when its curve
                    // direction is not parallel to upDirection in either sense. memberIsStud
                    // becomes false and isStudWithStudConnection makes isPlate true.
                    if (connectedMember.TypeOfConnection.IsStudWithStudConnection() && memberIsStud)
                    {
                        //Tu sprawdze element czy jest szczecina nie prostopadła
                        if (!CurveOfInstance.GetVectorOfCurve().IsVectorsEqualAnySide(upDirection))
                        {
                            memberIsStud = false;
                            isStudWithStudConnection = true;
                        }
                    }

                    else if (!memberIsStud && memberIsPlate && connectedMember.MemberType.IsPlate())
                    {
                        // When both members are plates, IsFirstStud decides whether this one plays
                        // the stud role in the command lists and the inverse check.
                        memberIsStud = CncConnectionUtils.IsFirstStud(this, connectedMember);
                    }

                    // isPlate keeps the original plate flag. It is also true for the stud handled
                    // as a plate above, and it gates the plate-specific swage, lip cut and notch
                    // rules.
                    bool isPlate = memberIsPlate || isStudWithStudConnection;

                    bool isInversed = false;

                    // NeedInverse picks the inversed command list for this pair. isInversed is
                    // passed to CommandIsAtElementStartOrEnd so that helper knows which list the
                    // command came from.
                    if (CncConnectionInverse.NeedInverse(this, connectedMember, memberIsStud, connectedMember.MemberType.IsStud(), upDirection))
                    {
                        isInversed = true;
                        foreach (var item in connectedMember.TypeOfConnection.GetCncCommandsFromConnectionInversed(memberIsStud, this, connectedMember, LeftDirection, upDirection))
                        {
                            // The lookup gives CommandCode, DimensionFromStartEnd, CommandLength
                            // and CommandTolerance. Every helper below reads these.
                            var cncCommand = GetCncCommandInfo(item);
                            switch (item)
                            {
                                case CncCommand.Dimple:
                                    // The else further down binds to the inner if. When either
                                    // member is rotated and off-centre, no dimple is added at all.
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())

                                        if (connectedMember.TypeOfConnection.IsEndToEndOnSameLineConnection())
                                    {
                                        // For an end-to-end joint on one line, the dimple sits
                                        // this fixed distance in from whichever lengthened end is
                                        // nearer the joint point. For example, a lengthened length
                                        // of 10 with the joint at the far end puts it at
                                        // 9.835958005.
                                        double distanceFromEnd = 0.164041995;
                                        // The nearer-end test compares the joint point's distance
                                        // to each lengthened end. A tie counts as the far end.
                                        if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                        {
                                            result.Add(new Tuple<double, string>(distanceFromEnd, cncCommand.CommandCode));
                                            if(cncCommand.CommandCode == "SCREW_COUNT")
                                            {
                                                result.Add(new Tuple<double, string>(distanceFromEnd, cncCommand.CommandCode));
                                            }
                                        }
                                        else
                                        {
                                            result.Add(new Tuple<double, string>(lenthenedLength - distanceFromEnd, cncCommand.CommandCode));
                                                if (cncCommand.CommandCode == "SCREW_COUNT")
                                                {
                                                    result.Add(new Tuple<double, string>(lenthenedLength - distanceFromEnd, cncCommand.CommandCode));
                                                }
                                            }
                                    }
                                    else
                                    {
                                        // At the joint position otherwise, but dropped when that
                                        // position coincides with either lengthened end.
                                        if (!distanceFromStartAPI.IsDoublesEqual(0) && !distanceFromStartAPI.IsDoublesEqual(lenthenedLength))
                                            result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommand.CommandCode));
                                    }
                                    break;
                                case CncCommand.Swage:
                                    // Swages are skipped entirely for rotated, off-centre members
                                    // on either side.
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())
                                    {
                                        // This starts true only for a stud whose end meets the
                                        // middle of the other member on a connection type that
                                        // places swages at a stud's start or end.
                                        bool isnotConnectedToTheMiddleOfAnyMember = connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && memberIsStud
                                            && connectedMember.TypeOfConnection.IsStudStartEndSwageConnection();

                                        if (isnotConnectedToTheMiddleOfAnyMember)
                                        {
                                            double distanceFrompoint = new List<double>() { lengthenedSp.DistanceTo(connectedMember.PointOfInstance), lengthenedEp.DistanceTo(connectedMember.PointOfInstance) }.Min();
                                            double distanceFromCorner = new List<double>() { CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0).DistanceTo(connectedMember.PointOfInstance), CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1).DistanceTo(connectedMember.PointOfInstance) }.Min();

                                            // The flag is kept only when the joint point is closer
                                            // to one of this member's lengthened ends than to the
                                            // nearest end of the connected curve. For example, 0.1
                                            // against 0.4 keeps it, and 0.4 against 0.1 clears it
                                            // so the swage goes to the middle-of-member path.
                                            if (!(distanceFrompoint < distanceFromCorner))
                                                isnotConnectedToTheMiddleOfAnyMember = false;
                                        }

                                        // End placement puts the swage DimensionFromStartEnd from
                                        // the nearer end, mirrored as lenthenedLength minus that
                                        // value for the far end. Otherwise
                                        // AddAndIfNeededRecalulateSwage places cuts around the
                                        // joint.
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() || isnotConnectedToTheMiddleOfAnyMember ||
                                            (connectedMember.TypeOfConnection.IsPlateSwageConnection() && isPlate) ||
                                             connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                        {
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEndSwage(cncCommand.DimensionFromStartEnd, distanceFromStartAPI, result, cncCommand, connectedMember, this, true, lenthenedLength);
                                            else
                                                AddAndIfNeededRecalulateAtEndSwage(lenthenedLength - cncCommand.DimensionFromStartEnd, distanceFromStartAPI, result, cncCommand, connectedMember, this, false, lenthenedLength);
                                        }
                                        else
                                        {
                                            AddAndIfNeededRecalulateSwage(distanceFromStartAPI, result, cncCommand, connectedMember, this);
                                        }
                                    }
                                    break;
                                case CncCommand.End_Truss:
                                    // End_Truss is emitted only when the slopes of this member and
                                    // the connected member are not both near multiples of a right
                                    // angle.
                                    if (!IsConnectionPerpendicullar(connectedMember))
                                    {
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                           (connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && memberIsStud) ||
                                           (connectedMember.TypeOfConnection.IsPlateEndToMiddleConnection() && !memberIsStud))
                                        {
                                            // From the nearer end, or mirrored for the far end.
                                            // For example, a dimension of 0.2 on a length of 6
                                            // gives 5.8 at the far end.
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                result.Add(new Tuple<double, string>(cncCommand.DimensionFromStartEnd, cncCommand.CommandCode));
                                            else
                                                result.Add(new Tuple<double, string>(lenthenedLength - cncCommand.DimensionFromStartEnd, cncCommand.CommandCode));
                                        }
                                        else
                                        {
                                            // Joints in the middle put the command at the joint
                                            // position itself.
                                            result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommand.CommandCode));
                                        }
                                    }
                                    break;
                                case CncCommand.Lip_Cut:
                                    // Lip cuts follow the swage pattern, but shifted by
                                    // lipCutOffset through the AtEnd and middle helpers.
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())
                                    {
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                           (connectedMember.TypeOfConnection.IsPlateLipCutStartendConnection() && isPlate) ||
                                           connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                        {
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEnd(cncCommand.DimensionFromStartEnd, distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, true, lenthenedLength, LeftDirection);
                                            else
                                                AddAndIfNeededRecalulateAtEnd(lenthenedLength - cncCommand.DimensionFromStartEnd, distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                        }
                                        else
                                        {
                                            AddAndIfNeededRecalulate(distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, LeftDirection, upDirection);
                                        }
                                    }
                                    break;
                                case CncCommand.Notch:
                                    // Notches are tested for end placement before the rotation
                                    // check. A rotated, off-centre pair that qualifies for end
                                    // placement therefore gets no notch, while the
                                    // middle-of-member path below runs without that check.
                                    if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                       (connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && !isPlate) ||
                                        ((connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && connectedMember.TypeOfConnection.IsPlateStartNotchConnection()) && isPlate) ||
                                        connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                    {
                                        if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())

                                        {

                                            double dfe = cncCommand.DimensionFromStartEnd;
                                            bool isStartAt0 = false;
                                            // For AMS_XL206 export, a dimension of exactly 1 means
                                            // the notch goes at the joint position. isStartAt0
                                            // then stops the far-end mirroring. For example, with
                                            // a joint at 3.2 the notch position is 3.2 at either
                                            // end.
                                            if (cncExportType.IsAMS_XL206() && dfe.IsDoublesEqual(1))
                                            {
                                                dfe = distanceFromStartAPI;
                                                isStartAt0 = true;
                                            }

                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEnd(dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, true, lenthenedLength, LeftDirection);
                                            else
                                            {
                                                if (isStartAt0)
                                                    AddAndIfNeededRecalulateAtEnd(dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                                else
                                                    AddAndIfNeededRecalulateAtEnd(lenthenedLength - dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Middle-of-member notch, shifted by notchOffset and
                                        // spread when the connection is sloped.
                                        AddAndIfNeededRecalulate(distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, LeftDirection, upDirection);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Same per-command rules as the inversed branch, applied to the normal
                        // command list.
                        foreach (var item in connectedMember.TypeOfConnection.GetCncCommandsFromConnection(memberIsStud, this, connectedMember, LeftDirection, upDirection))
                        {
                            // Reset on every iteration, so CommandIsAtElementStartOrEnd always
                            // sees the non-inversed case here.
                            isInversed = false;

                            var cncCommand = GetCncCommandInfo(item);
                            switch (item)
                            {
                                case CncCommand.Dimple:
                                    // As above, the else binds to the inner if, so a rotated,
                                    // off-centre pair gets no dimple.
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())

                                        if (connectedMember.TypeOfConnection.IsEndToEndOnSameLineConnection())
                                        {
                                            // The same fixed end distance as in the inversed
                                            // branch, measured from the nearer lengthened end.
                                            double distanceFromEnd = 0.164041995;
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                            {
                                                result.Add(new Tuple<double, string>(distanceFromEnd, cncCommand.CommandCode));
                                                if (cncCommand.CommandCode == "SCREW_COUNT")
                                                {
                                                    result.Add(new Tuple<double, string>(distanceFromEnd, cncCommand.CommandCode));
                                                }
                                            }
                                            else
                                            {
                                                result.Add(new Tuple<double, string>(lenthenedLength - distanceFromEnd, cncCommand.CommandCode));
                                                if (cncCommand.CommandCode == "SCREW_COUNT")
                                                {
                                                    result.Add(new Tuple<double, string>(lenthenedLength - distanceFromEnd, cncCommand.CommandCode));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (!distanceFromStartAPI.IsDoublesEqual(0) && !distanceFromStartAPI.IsDoublesEqual(lenthenedLength))
                                                result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommand.CommandCode));
                                        }
                                    break;
                                case CncCommand.Swage:
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())
                                    {
                                        // Same stud start/end swage test as above, later narrowed
                                        // by the distance comparison.
                                        bool isnotConnectedToTheMiddleOfAnyMember = connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && memberIsStud
                                            && connectedMember.TypeOfConnection.IsStudStartEndSwageConnection();

                                        if (isnotConnectedToTheMiddleOfAnyMember)
                                        {
                                            double distanceFrompoint = new List<double>() { lengthenedSp.DistanceTo(connectedMember.PointOfInstance), lengthenedEp.DistanceTo(connectedMember.PointOfInstance) }.Min();
                                            double distanceFromCorner = new List<double>() { CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0).DistanceTo(connectedMember.PointOfInstance), CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1).DistanceTo(connectedMember.PointOfInstance) }.Min();

                                            if (!(distanceFrompoint < distanceFromCorner))
                                                isnotConnectedToTheMiddleOfAnyMember = false;
                                        }

                                        // End placement conditions match the inversed branch, with
                                        // isInversed now false.
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() || isnotConnectedToTheMiddleOfAnyMember ||
                                            (connectedMember.TypeOfConnection.IsPlateSwageConnection() && isPlate) ||
                                            connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                        {
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEndSwage(cncCommand.DimensionFromStartEnd, distanceFromStartAPI, result, cncCommand, connectedMember, this, true, lenthenedLength);
                                            else
                                                AddAndIfNeededRecalulateAtEndSwage(lenthenedLength - cncCommand.DimensionFromStartEnd, distanceFromStartAPI, result, cncCommand, connectedMember, this, false, lenthenedLength);
                                        }
                                        else
                                        {
                                            AddAndIfNeededRecalulateSwage(distanceFromStartAPI, result, cncCommand, connectedMember, this);
                                        }
                                    }
                                    break;
                                case CncCommand.End_Truss:
                                    // Same near-right-angle exclusion as in the inversed branch.
                                    if (!IsConnectionPerpendicullar(connectedMember))
                                    {
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                            (connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && memberIsStud) ||
                                            (connectedMember.TypeOfConnection.IsPlateEndToMiddleConnection() && !memberIsStud))
                                            {
                                                if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                    result.Add(new Tuple<double, string>(cncCommand.DimensionFromStartEnd, cncCommand.CommandCode));
                                                else
                                                    result.Add(new Tuple<double, string>(lenthenedLength - cncCommand.DimensionFromStartEnd, cncCommand.CommandCode));
                                            }
                                        else
                                        {
                                            result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommand.CommandCode));
                                        }
                                    }
                                    break;
                                case CncCommand.Lip_Cut:
                                    // Lip cut rules are the same as in the inversed branch.
                                    if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())
                                    {
                                        if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                        (connectedMember.TypeOfConnection.IsPlateLipCutStartendConnection() && isPlate) ||
                                        connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                        {
                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEnd(cncCommand.DimensionFromStartEnd, distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, true, lenthenedLength, LeftDirection);
                                            else
                                                AddAndIfNeededRecalulateAtEnd(lenthenedLength - cncCommand.DimensionFromStartEnd, distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                        }
                                        else
                                        {
                                            AddAndIfNeededRecalulate(distanceFromStartAPI, lipCutOffset, result, cncCommand, connectedMember, this, LeftDirection, upDirection);
                                        }
                                    }
                                    break;
                                case CncCommand.Notch:
                                    // Notch rules are the same as in the inversed branch,
                                    // including the rotation check on end placement only.
                                    if (connectedMember.TypeOfConnection.IsEndToEndConnection() ||
                                        (connectedMember.TypeOfConnection.IsEndPointToMiddleConnection() && !isPlate) ||
                                        ((connectedMember.TypeOfConnection.IsEndPointToMiddleConnection()  && connectedMember.TypeOfConnection.IsPlateStartNotchConnection()) && isPlate) ||
                                        connectedMember.TypeOfConnection.CommandIsAtElementStartOrEnd(isInversed, item, connectedMember.TypeOfConnection, memberIsStud))
                                    {
                                        if (!IsRotatatedAndNotInFrameCenter() && !connectedMember.IsRotatatedAndNotInFrameCenter())

                                        {

                                            double dfe = cncCommand.DimensionFromStartEnd;
                                            bool isStartAt0 = false;
                                            // The AMS_XL206 dimension-of-1 rule applies here as
                                            // well.
                                            if (cncExportType.IsAMS_XL206() && dfe.IsDoublesEqual(1))
                                            {
                                                dfe = distanceFromStartAPI;
                                                isStartAt0 = true;
                                            }

                                            if (lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                                                AddAndIfNeededRecalulateAtEnd(dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, true, lenthenedLength, LeftDirection);
                                            else
                                            {
                                                if (isStartAt0)
                                                    AddAndIfNeededRecalulateAtEnd(dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                                else
                                                    AddAndIfNeededRecalulateAtEnd(lenthenedLength - dfe, distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, false, lenthenedLength, LeftDirection);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AddAndIfNeededRecalulate(distanceFromStartAPI, notchOffset, result, cncCommand, connectedMember, this, LeftDirection, upDirection);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Without a connection type, the connected member's own code is used: its
                    // CncCommandForCode lookup, else its external code. A blank code adds nothing.
                    string cncCommandCode = connectedMember.GetCncCommandCode(GetCncCommandInfo);
                    if (!string.IsNullOrWhiteSpace(cncCommandCode))
                    {
                        // A connected member with a command enum gets its code at the joint
                        // position, with no offset.
                        if (connectedMember.CncCommandForCode != CncCommand.NONE)
                        {
                            bool add = true;
                            switch (connectedMember.CncCommandForCode)
                            {
                                case CncCommand.NONE:
                                    if (distanceFromStartAPI.IsDoublesEqual(0) || distanceFromStartAPI.IsDoublesEqual(lenthenedLength))
                                    {
                                        add = false;
                                    }
                                    break;
                                default:
                                    break;
                            }

                            if (add)
                                result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommandCode));
                        }
                        else if (connectedMember.CurveOfInstance != null)
                        {
                            // Despite its name, the first vector is this member's facing. The
                            // connected curve direction is flipped to lie on this facing's side;
                            // if it then agrees with this member's curve direction, the code moves
                            // forward by notchOffset, otherwise backward. For example, a joint at
                            // 2 with an offset of 0.05 gives 2.05 or 1.95.
                            XYZ connectedinstanceFacingOrientation = InstanceElement.FacingOrientation;
                            XYZ connectedvectorOfCurve = CurveOfInstance.GetVectorOfCurve();
                            XYZ memberVectorOfCurve = connectedMember.CurveOfInstance.GetVectorOfCurve();
                            if (connectedinstanceFacingOrientation.DotProduct(memberVectorOfCurve) < 0)
                                memberVectorOfCurve = memberVectorOfCurve.Negate();

                            if (connectedvectorOfCurve.DotProduct(memberVectorOfCurve) > 0)
                                result.Add(new Tuple<double, string>(distanceFromStartAPI + notchOffset, cncCommandCode));
                            else
                                result.Add(new Tuple<double, string>(distanceFromStartAPI - notchOffset, cncCommandCode));
                        }
                        else
                        {
                            // A connected member without a curve always shifts forward by
                            // notchOffset.
                            result.Add(new Tuple<double, string>(distanceFromStartAPI + notchOffset, cncCommandCode));
                        }
                    }
                }
                // Sorted by distance only. OrderBy is stable, so entries at equal distances keep
                // the order they were added in, and duplicates are kept.
                result = result.OrderBy(x => x.Item1).ToList();
            }
            catch
            {
            }

            // Runs even after an exception, so a partial list still has its blank-code entries
            // removed. It is then unsorted, because the sort is inside the try block.
            result.RemoveAll((Tuple<double, string> x) => string.IsNullOrWhiteSpace(x.Item2));
            return result;
        }

        /// <summary>
        /// Places a notch or lip cut that belongs at an end. On a non-sloped joint it adds only
        /// distanceFromEndCalculated. On a sloped joint it adds a first cut shifted from the joint
        /// by a slope-dependent compensation, spreads cuts evenly toward the end position when the
        /// gap exceeds one command length, and always adds the end position last.
        /// </summary>
        private static void AddAndIfNeededRecalulateAtEnd(double distanceFromEndCalculated, double distanceFromStartAPI, double lipCutOffset, List<Tuple<double, string>> result, CncCommandInfo commandConfig, CNCElement connectedMember, CNCElement member, bool connectionOnStartPoint, double lenthenedLength, XYZ LeftDirection)
        {
            bool isRecalulatedCutOff = false;
            if (connectedMember.IsThisConnectedElementsSloped())
            {
                // Angle between the two location lines, folded into 0 to a right angle. For
                // example, 2.0 rad becomes π − 2 ≈ 1.1416.
                double angleRad = Math.Abs(AngleUtils.GetMinAngle(member.InstanceElement.GetVectorOfElementLocationLine(), connectedMember.InstanceElement.GetVectorOfElementLocationLine()));
                if (angleRad > Math.PI / 2)
                    angleRad = Math.PI - angleRad;

                double cutOffset;
                // Notches use this member's face offset and other commands its cut offset, each
                // divided by the tangent of the folded angle.
                if (commandConfig.Command == CncCommand.Notch)
                    cutOffset = member.GetFaceOffset() / angleRad.SafeTan();
                else
                    cutOffset = member.GetCutOffset() / angleRad.SafeTan();

                // TF depth  compunsation
                double faceOffSet;

                // The connected member's cut or face offset is divided by the angle's sine. The
                // side is chosen from VectorFromConnection against its facing when that vector is
                // set, and from this member's line direction otherwise.
                if (connectedMember.VectorFromConnection != null)
                {
                    if (connectedMember.IsIntersectingEndWithOther)
                    {
                        if (connectedMember.VectorFromConnection.DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
                            faceOffSet = connectedMember.GetCutOffset() / angleRad.SafeSin();
                        else
                            faceOffSet = connectedMember.GetFaceOffset() / angleRad.SafeSin();
                    }
                    else
                    {
                        if (connectedMember.VectorFromConnection.DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
                            faceOffSet = connectedMember.GetCutOffset() / angleRad.SafeSin();
                        else
                            faceOffSet = connectedMember.GetFaceOffset() / angleRad.SafeSin();
                    }
                }
                else
                {
                    if (member.InstanceElement.GetVectorOfElementLocationLine().DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
                        faceOffSet = connectedMember.GetCutOffset() / angleRad.SafeSin();
                    else
                        faceOffSet = connectedMember.GetFaceOffset() / angleRad.SafeSin();
                }

                double tfCompensation;

                // The orientation from IsFacingVectorFromStud and the command type decide which
                // side gets the difference plus the tf term and which gets the sum. Notch and
                // other commands take opposite choices for the same orientation.
                if (IsFacingVectorFromStud(connectedMember, member, connectionOnStartPoint))
                {
                    if (commandConfig.Command == CncCommand.Notch)
                        tfCompensation = faceOffSet - cutOffset + member.GetTf() / angleRad.SafeTan();
                    else
                        tfCompensation = faceOffSet + cutOffset;
                }
                else
                {
                    if (commandConfig.Command == CncCommand.Notch)
                        tfCompensation = faceOffSet + cutOffset;
                    else
                        tfCompensation = faceOffSet - cutOffset + member.GetTf() / angleRad.SafeTan();
                }

                //  End of  TF depth  compunsation

                double distanceForFirstResult = 0;

                // For a joint at the start, the first cut moves toward the far end by the
                // compensation. It moves back by half a command length only when it lies beyond
                // one command length from the start.
                if (connectionOnStartPoint)
                {
                    distanceForFirstResult = distanceFromStartAPI + tfCompensation;
                    isRecalulatedCutOff = distanceForFirstResult > commandConfig.CommandLength;
                    if (isRecalulatedCutOff)
                        distanceForFirstResult -= commandConfig.CommandLength / 2;
                }
                else
                {
                    // At the far end the compensation is subtracted, and the half-length shift is
                    // applied when the gap to the lengthened end exceeds one command length.
                    distanceForFirstResult = distanceFromStartAPI - tfCompensation;
                    isRecalulatedCutOff = lenthenedLength - distanceForFirstResult > commandConfig.CommandLength;
                    if (isRecalulatedCutOff)
                        distanceForFirstResult += commandConfig.CommandLength / 2;
                }

                if (isRecalulatedCutOff)
                {
                    // The tolerance pushes the first cut further away from the end it belongs to.
                    if (connectionOnStartPoint)
                        distanceForFirstResult += commandConfig.CommandTolerance;
                    else
                        distanceForFirstResult -= commandConfig.CommandTolerance;
                    result.Add(new Tuple<double, string>(distanceForFirstResult, commandConfig.CommandCode));

                    // Example: first cut at 0.46, end position at 0.05, command length 0.1. The
                    // gap 0.41 gives ceil(3.1) = 4 extra cuts spaced 0.41 / 5 = 0.082, starting
                    // from the smaller position: 0.132, 0.214, 0.296, 0.378.
                    if (Math.Abs(distanceForFirstResult - distanceFromEndCalculated) > commandConfig.CommandLength)
                    {
                        int numberOfCommands = (int)Math.Ceiling((Math.Abs(distanceForFirstResult - distanceFromEndCalculated) - commandConfig.CommandLength) / commandConfig.CommandLength);
                        double dist = Math.Abs(distanceForFirstResult - distanceFromEndCalculated) / (numberOfCommands + 1);

                        double lastdistanceForCut = distanceForFirstResult;
                        // Filling always starts from the smaller of the two positions, so the
                        // extra cuts run upward whichever end the joint is at.
                        if (distanceFromEndCalculated < distanceForFirstResult)
                            lastdistanceForCut = distanceFromEndCalculated;

                        for (int i = 0; i < numberOfCommands; i++)
                        {
                            lastdistanceForCut += dist;
                            result.Add(new Tuple<double, string>(lastdistanceForCut, commandConfig.CommandCode));
                        }
                    }
                }
            }

            // The end position is added in every path; after a recalculation it closes the run of
            // cuts.
            if (isRecalulatedCutOff)
            {
                result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));

            }
            else
            {
                if (connectionOnStartPoint)
                    result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
                else
                    result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
            }
        }

        /// <summary>
        /// Decides the side relation between the two members that AddAndIfNeededRecalulateAtEnd
        /// uses to pick its compensation formula. It starts from a dot-product guess and replaces
        /// that guess with a planar angle test whenever the geometry succeeds.
        /// </summary>
        private static bool IsFacingVectorFromStud(CNCElement connectedMember, CNCElement member, bool connectionOnStartPoint)
        {
            // First guess: whether the connected member's line direction opposes this member's
            // facing. The guess is flipped for joints at the far end.
            bool connectedFacingVectorIsPointingAtMember = connectedMember.InstanceElement.GetVectorOfElementLocationLine().DotProduct(member.InstanceElement.FacingOrientation) < 0;
            if (!connectionOnStartPoint)
                connectedFacingVectorIsPointingAtMember = !connectedFacingVectorIsPointingAtMember;
            try
            {
                XYZ memberLocationVector = member.InstanceElement.GetVectorOfElementLocationLine();
                XYZ connectedMemberLocationVector = connectedMember.InstanceElement.GetVectorOfElementLocationLine();

                // (m × c) is normal to the plane of both lines, so crossing it with c gives a
                // direction in that plane, perpendicular to the connected member.
                XYZ temp = (memberLocationVector.CrossProduct(connectedMemberLocationVector).Normalize()).CrossProduct(connectedMemberLocationVector).Normalize();

                var connectedToMemberVector = connectedMember.CurveOfInstance.GetMiddlePointOfCurve().GetVector(member.CurveOfInstance.GetMiddlePointOfCurve());

                // That direction is turned to point from the connected member's midpoint toward
                // this member's midpoint.
                if (!connectedToMemberVector.IsVectorPointingToSide(temp))
                    temp = temp.Negate();

                XYZ normalVector = temp.CrossProduct(memberLocationVector).Normalize();

                // The angle from this member's facing to that direction, measured about a normal
                // built from it and the member's line. The first and fourth quadrants count as the
                // facing pointing at the connected side; the second and third count as the other
                // side.
                var angle = member.InstanceElement.FacingOrientation.AngleOnPlaneTo(temp, normalVector);

                bool neWvectorOnOtherSize = false;
                if (angle.IsBetween(0, Math.PI / 2))
                    neWvectorOnOtherSize = false;
                else if (angle.IsBetween(Math.PI / 2, Math.PI))
                    neWvectorOnOtherSize = true;
                else if (angle.IsBetween(Math.PI, Math.PI * 3 / 2))
                    neWvectorOnOtherSize = true;
                else if (angle.IsBetween(Math.PI * 3 / 2, Math.PI * 2))
                    neWvectorOnOtherSize = false;

                // This overrides the dot-product guess, including the flip for the far end,
                // whenever the steps above do not throw.
                connectedFacingVectorIsPointingAtMember = !neWvectorOnOtherSize;
            }
            catch
            {
            }

            return connectedFacingVectorIsPointingAtMember;
        }

        /// <summary>
        /// Rotated, off-centre members use half the section height in place of the Face Offset
        /// parameter (instance or type).
        /// </summary>
        public double GetFaceOffset()
        {
            if (IsRotatatedAndNotInFrameCenter())
                return BeamUtils.GetH(InstanceElement) / 2;
            else
                return ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(InstanceElement, "Face Offset");
        }
        /// <summary>
        /// Same half-height rule; otherwise the offset comes from BeamUtils.GetCutOffset.
        /// </summary>
        public double GetCutOffset()
        {
            if (IsRotatatedAndNotInFrameCenter())
                return BeamUtils.GetH(InstanceElement) / 2;
            else
                return BeamUtils.GetCutOffset(InstanceElement);
        }

        /// <summary>
        /// Rotated, off-centre members contribute no tf. Otherwise tf is read from the type symbol,
        /// so a null Symbol is left to the helper.
        /// </summary>
        public double GetTf()
        {
            if (IsRotatatedAndNotInFrameCenter())
                return 0;
            else
                return ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(InstanceElement.Symbol, "tf");
        }

        /// <summary>
        /// A connection counts as sloped when its slope is not perpendicular or when the member
        /// carries the rotated, off-centre mark. Only sloped connections take the multi-cut paths.
        /// </summary>
        public bool IsThisConnectedElementsSloped()
        {
            return !Slope.IsAnglePerpendicular() || IsRotatatedAndNotInFrameCenter();
        }

        /// <summary>
        /// Swage counterpart of AddAndIfNeededRecalulateAtEnd. The first-cut shift comes from
        /// CalculateDistanceFromConnection instead of offset trigonometry, and the whole body sits
        /// in a try, so an exception can drop the end swage as well.
        /// </summary>
        private static void AddAndIfNeededRecalulateAtEndSwage
            (double distanceFromEndCalculated, double distanceFromStartAPI, List<Tuple<double, string>> result, CncCommandInfo commandConfig, CNCElement connectedMember, CNCElement member, bool connectionOnStartPoint, double lenthenedLength)
        {
            try
            {


                bool isRecalulatedCutOff = false;
                if (connectedMember.IsThisConnectedElementsSloped())
                {
                    // Both casts assume straight location curves.
                    Line memberCurveOfInstance = member.CurveOfInstance as Line;
                    Line connectedMemberCurveOfInstance = connectedMember.CurveOfInstance as Line;

                    double distanceFromConnection = CalculateDistanceFromConnection(connectedMember, member, memberCurveOfInstance, connectedMemberCurveOfInstance);


                    try
                    {
                        // For end-to-end joints, both direction vectors are flipped so that each
                        // is chosen by which of its curve's ends is nearer the joint point. When
                        // the helper reports they do not point to the same side, the connection
                        // distance is set to zero and the first swage sits at the joint position.
                        if (connectedMember.TypeOfConnection.IsEndToEndConnection())
                        {
                            XYZ connVector = connectedMember.CurveOfInstance.GetVectorOfCurve();
                            XYZ con1 = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0);
                            XYZ con2 = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1);
                            if (connectedMember.PointOfInstance.DistanceTo(con1) > connectedMember.PointOfInstance.DistanceTo(con2))
                                connVector = connVector.Negate();

                            XYZ memVector = member.CurveOfInstance.GetVectorOfCurve();
                            XYZ mem1 = CurveUtils.GetEndPoint(member.CurveOfInstance, 0);
                            XYZ mem2 = CurveUtils.GetEndPoint(member.CurveOfInstance, 1);
                            if (connectedMember.PointOfInstance.DistanceTo(mem1) > connectedMember.PointOfInstance.DistanceTo(mem2))
                                memVector = memVector.Negate();

                            if (!memVector.IsVectorPointingToSideOrZero(connVector))
                            {
                                distanceFromConnection = 0;
                            }


                        }
                    }
                    catch { }
                    double distanceForFirstResult;
                    if (connectionOnStartPoint)
                    {
                        // The same threshold and half-length shift as the notch and lip-cut end
                        // placement, using the connection distance as the shift.
                        distanceForFirstResult = distanceFromStartAPI + distanceFromConnection;
                        isRecalulatedCutOff = distanceForFirstResult > commandConfig.CommandLength;
                        if (isRecalulatedCutOff)
                            distanceForFirstResult -= commandConfig.CommandLength / 2;
                    }
                    else
                    {
                        distanceForFirstResult = distanceFromStartAPI - distanceFromConnection;
                        isRecalulatedCutOff = lenthenedLength - distanceForFirstResult > commandConfig.CommandLength;
                        if (isRecalulatedCutOff)
                            distanceForFirstResult += commandConfig.CommandLength / 2;
                    }

                    if (isRecalulatedCutOff)
                    {
                        // The tolerance again pushes the first swage away from its end.
                        if (connectionOnStartPoint)
                            distanceForFirstResult += commandConfig.CommandTolerance;
                        else
                            distanceForFirstResult -= commandConfig.CommandTolerance;
                        result.Add(new Tuple<double, string>(distanceForFirstResult, commandConfig.CommandCode));
                        if (Math.Abs(distanceForFirstResult - distanceFromEndCalculated) > commandConfig.CommandLength)
                        {
                            // The spacing uses the gap minus one command length, unlike the AtEnd
                            // notch helper. For example, a gap of 0.41 with length 0.1 gives 4
                            // extra swages spaced 0.31 / 5 = 0.062.
                            double commandInterval = (Math.Abs(distanceForFirstResult - distanceFromEndCalculated) - commandConfig.CommandLength);
                            int numberOfCommands = (int)Math.Ceiling((Math.Abs(distanceForFirstResult - distanceFromEndCalculated) - commandConfig.CommandLength) / commandConfig.CommandLength);
                            double lenthe = Math.Abs(distanceForFirstResult - distanceFromEndCalculated);
                            double dist = commandInterval / (numberOfCommands + 1);

                            double lastdistanceForCut = distanceForFirstResult;
                            // Filling starts from the smaller of the first and end positions.
                            if (distanceFromEndCalculated < distanceForFirstResult)
                                lastdistanceForCut = distanceFromEndCalculated;

                            for (int i = 0; i < numberOfCommands; i++)
                            {
                                lastdistanceForCut += dist;
                                result.Add(new Tuple<double, string>(lastdistanceForCut, commandConfig.CommandCode));
                            }
                        }
                    }
                }
                // The end swage is added after any intermediate cuts, and also when the connection
                // is not sloped.
                if (isRecalulatedCutOff)
                {
                    result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));

                }
                else
                {
                    if (connectionOnStartPoint)
                        result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
                    else
                        result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
                }
            }
            catch { }
        }

        /// <summary>
        /// Distance along this member from the joint to where a swage clears the connected member.
        /// The atan and tan steps reduce to (b + a·cosθ) / sinθ, where a is this member's offset, b
        /// the connected member's offset and θ the angle between the lines. For example, a = 0.05,
        /// b = 0.04 and θ = π/4 give about 0.1066. The result is 0 on any exception.
        /// </summary>
        private static double CalculateDistanceFromConnection(CNCElement connectedMember, CNCElement member, Line memberCurveOfInstance, Line connectedMemberCurveOfInstance)
        {
            try
            {
                XYZ midmemberCurveOfInstance = memberCurveOfInstance.GetMiddlePointOfCurve();
                XYZ midconnectedMemberCurveOfInstance = connectedMemberCurveOfInstance.GetMiddlePointOfCurve();

                XYZ vectormemberCurveOfInstance = memberCurveOfInstance.GetVectorOfCurve();
                XYZ vectorconnectedMemberCurveOfInstance = connectedMemberCurveOfInstance.GetVectorOfCurve();

                // find rotatedAngle
                double angleBetweenVectors = AngleUtils.GetMinAngle(vectormemberCurveOfInstance, vectorconnectedMemberCurveOfInstance);
                // The plane passes through this member's midpoint, with the normal given by the
                // cross product of both directions. Both lines are projected onto it, so lines
                // that do not quite meet are handled in one plane.
                Plane backTestPlane = PlaneUtils.NewPlane(vectormemberCurveOfInstance.CrossProduct(vectorconnectedMemberCurveOfInstance).Normalize(), midmemberCurveOfInstance);
                Line frontLine = ProjectionUtils.LineProjectationOnPlane(backTestPlane, memberCurveOfInstance);
                Line backLine = ProjectionUtils.LineProjectationOnPlane(backTestPlane, connectedMemberCurveOfInstance);
                backLine = LineUtils.MakeLineUnbound(backLine);
                Line frontLineUnbounded = LineUtils.MakeLineUnbound(frontLine);

                // Face or cut offset of this member, depending on whether its facing test line
                // meets the connected line.
                double lengthOfMemberToConnection = GetMemberOffsetPointingToMinSlope(member, midmemberCurveOfInstance, backTestPlane, backLine);

                // A point on the connected line near the joint, used to run the same offset test
                // from the connected member's side.
                var midPoint = GetMidPointOfConnectedMember(connectedMember, member, backLine, connectedMember.PointOfInstance, memberCurveOfInstance, connectedMemberCurveOfInstance);
                double lengthOfConnectedToConnection = GetMemberOffsetPointingToMinSlope(connectedMember, midPoint, backTestPlane, frontLineUnbounded);

                // The atan result is an angle, whose tangent divides a in the return below.
                double trArmLengthRatio = Math.Atan(lengthOfMemberToConnection * angleBetweenVectors.SafeSin() / (lengthOfConnectedToConnection + lengthOfMemberToConnection * angleBetweenVectors.SafeCos()));

                return lengthOfMemberToConnection / trArmLengthRatio.SafeTan();
            }

            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Places swages for a joint in the middle of this member. For a sloped connection, it
        /// measures the clearance on each side of the joint with CalculateDistanceFromConnection
        /// and spreads swages across it; otherwise it places one swage at the joint position.
        /// </summary>
        private static void AddAndIfNeededRecalulateSwage(double distanceFromStartAPI, List<Tuple<double, string>> result, CncCommandInfo commandConfig, CNCElement connectedMember, CNCElement member)
            {
            try
            {
                if (connectedMember.IsThisConnectedElementsSloped())
                {

                    // The two sides are the segments from each of this member's ends to the joint,
                    // each paired with the connected member's segment on the same end index.
                    Line memberCurveOfInstance = LineUtils.NewLineBound(CurveUtils.GetEndPoint(member.CurveOfInstance, 0), connectedMember.PointOfInstance);

                    Line connectedMemberCurveOfInstance = LineUtils.NewLineBound(connectedMember.PointOfInstance, CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0));

                    double distanceFromConnection = CalculateDistanceFromConnection(connectedMember, member, memberCurveOfInstance, connectedMemberCurveOfInstance);

                    memberCurveOfInstance = LineUtils.NewLineBound(CurveUtils.GetEndPoint(member.CurveOfInstance, 1), connectedMember.PointOfInstance);
                    connectedMemberCurveOfInstance = LineUtils.NewLineBound(connectedMember.PointOfInstance, CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1));

                    double distanceFromConnection2;
                    // When no second connected segment exists, half the command length is used for
                    // that side.
                    if (connectedMemberCurveOfInstance != null)
                        distanceFromConnection2 = CalculateDistanceFromConnection(connectedMember, member, memberCurveOfInstance, connectedMemberCurveOfInstance);
                    else
                        distanceFromConnection2 = commandConfig.CommandLength / 2;

                    // Example: joint at 5, sides 0.12 and 0.08, length 0.1, tolerance 0.01. The
                    // sum 0.2 exceeds 0.1, giving swages at 5 − 0.12 − 0.01 + 0.05 = 4.92 and 5 +
                    // 0.08 + 0.01 − 0.05 = 5.04, plus ceil(0.02 / 0.1) = 1 swage at 4.98.
                    if (distanceFromConnection + distanceFromConnection2 > commandConfig.CommandLength)
                    {


                        double swageCut1DistanceFromStart = distanceFromStartAPI - distanceFromConnection - commandConfig.CommandTolerance + commandConfig.CommandLength / 2;
                        double swageCutLastDistanceFromStart = distanceFromStartAPI + distanceFromConnection2 + commandConfig.CommandTolerance - commandConfig.CommandLength / 2;
                        result.Add(new Tuple<double, string>(swageCut1DistanceFromStart, commandConfig.CommandCode));
                        result.Add(new Tuple<double, string>(swageCutLastDistanceFromStart, commandConfig.CommandCode));

                        if (Math.Abs(distanceFromConnection + distanceFromConnection2) > commandConfig.CommandLength)
                        {
                            int numberOfCommands = (int)Math.Ceiling((Math.Abs(swageCut1DistanceFromStart - swageCutLastDistanceFromStart) - commandConfig.CommandLength) / commandConfig.CommandLength);
                            double dist = Math.Abs(swageCut1DistanceFromStart - swageCutLastDistanceFromStart) / (numberOfCommands + 1);

                            double lastdistanceForCut = swageCut1DistanceFromStart;
                            for (int i = 0; i < numberOfCommands; i++)
                            {
                                lastdistanceForCut += dist;
                                result.Add(new Tuple<double, string>(lastdistanceForCut, commandConfig.CommandCode));
                            }
                        }
                    }
                    else
                    {
                        // A narrow clearance that fits one command gets a single swage at the
                        // joint.
                        result.Add(new Tuple<double, string>(distanceFromStartAPI, commandConfig.CommandCode));
                    }
                }
                else
                {
                    result.Add(new Tuple<double, string>(distanceFromStartAPI, commandConfig.CommandCode));
                }
            }
            catch { }
        }

        /// <summary>
        /// Finds a point on connectedMemberLine a short way from the joint. It moves from the
        /// intersection along this member's direction vector, scaled by half the shorter distance
        /// from the joint to the connected segment's ends, and projects the result onto the line.
        /// </summary>
        private static XYZ GetMidPointOfConnectedMember(CNCElement connectedMember, CNCElement member, Line connectedMemberLine, XYZ intersectionPoint, Line memberCurveOfInstance, Line connectedMemberCurveOfInstance)
        {
            double distcon1 = intersectionPoint.DistanceTo(CurveUtils.GetEndPoint(connectedMemberCurveOfInstance, 0));
            double distcon2 = intersectionPoint.DistanceTo(CurveUtils.GetEndPoint(connectedMemberCurveOfInstance, 1));

            // For example, end distances of 0.6 and 2.0 give 0.3. Zero, when the joint is at an
            // end, is replaced by half the segment length.
            double lenghtx = distcon1 / 2;
            if (distcon2 < distcon1)
            {
                lenghtx = distcon2 / 2;
            }

            if (lenghtx.IsDoublesEqual(0))
            {
                lenghtx = connectedMemberCurveOfInstance.Length / 2;
            }



            var dist0 = CurveUtils.GetEndPoint(memberCurveOfInstance, 0).DistanceTo(intersectionPoint);
            var dist1 = CurveUtils.GetEndPoint(memberCurveOfInstance, 1).DistanceTo(intersectionPoint);

            List<Tuple<double, int>> distToEnds = new List<Tuple<double, int>> { new Tuple<double, int>(dist0, 0), new Tuple<double, int>(dist1, 1) };
            int indexOfClossestEnd = distToEnds.OrderBy(x => x.Item1).First().Item2;

            // The direction runs from this member's end nearest the joint toward its other end.
            XYZ memberVector = CurveUtils.GetEndPoint(memberCurveOfInstance, indexOfClossestEnd).GetVector(CurveUtils.GetEndPoint(memberCurveOfInstance, (indexOfClossestEnd + 1) % 2));
            XYZ midPointIntersectingElement = intersectionPoint + (memberVector * lenghtx);

            return connectedMemberLine.GetPointProjected(midPointIntersectingElement);
        }

        /// <summary>
        /// Chooses which offset faces the other member. It projects a long test line built from the
        /// midpoint and the member's facing onto the plane. If that line meets the unbounded
        /// connected line, the face offset is used; otherwise the cut offset is used. Any exception
        /// gives 0.
        /// </summary>
        private static double GetMemberOffsetPointingToMinSlope(CNCElement member, XYZ midMember, Plane testPlane, Line connectedMemberLine)
        {
            double lengthOfMemberToConnection = 0;

            try
            {
                // Examine to which member knifeg is intersecting
                Line testLine = LineUtils.NewLineBound(midMember, member.InstanceElement.FacingOrientation * 9999);
                testLine = ProjectionUtils.LineProjectationOnPlane(testPlane, testLine);

                if (connectedMemberLine.MakeLineUnbound().GetCurvesIntersectionPoint(testLine) != null)
                    lengthOfMemberToConnection = member.GetFaceOffset();
                else
                    lengthOfMemberToConnection = member.GetCutOffset();
            }
            catch
            {
            }

            return lengthOfMemberToConnection;
        }

        /// <summary>
        /// Places notches or lip cuts for a joint in the middle of this member. For a sloped
        /// connection, it spreads cuts over both sides of the joint; otherwise it places one cut at
        /// distanceFromStartAPI plus the offset.
        /// </summary>
        private static void AddAndIfNeededRecalulate(double distanceFromStartAPI, double lipCutOffset, List<Tuple<double, string>> result, CncCommandInfo commandConfig, CNCElement connectedMember, CNCElement member, XYZ LeftDirection, XYZ upDirection)
        {
            if (connectedMember.IsThisConnectedElementsSloped())
            {

                // The planar angle from GetSlopeFromTFAddition (0 to 2π) picks which side receives
                // the tf addition. Above π it goes to the member side, otherwise to the connected
                // side, and lip cuts swap the two.
                double actualAngle = GetSlopeFromTFAddition(connectedMember, member, LeftDirection, upDirection);

                double requestedAngle = Math.Abs(connectedMember.Slope);
                // Computed from the unfolded absolute slope, before the fold below, and kept
                // non-negative.
                double tfAdd = member.GetTf() / requestedAngle.SafeTan();
                tfAdd = Math.Abs(tfAdd);
                bool memberDirectionInverted = false;
                bool connectedInverted = false;
                if (actualAngle > Math.PI)
                {
                    memberDirectionInverted = true;
                }
                else
                {
                    connectedInverted = true;
                }

                if (commandConfig.Command == CncCommand.Lip_Cut)
                {
                    memberDirectionInverted = !memberDirectionInverted;
                    connectedInverted = !connectedInverted;
                }

                // Folding keeps the sine divisions below on the acute angle; the sine is the same
                // for both angles.
                if (requestedAngle > Math.PI / 2)
                    requestedAngle = Math.PI - requestedAngle;

                double lengthToGash1, lengthToGash2;
                // The direction of this member's line against the connected member's facing
                // decides which side uses the face offset and which the cut offset. Each side is
                // reduced by half a command length.
                if (member.InstanceElement.GetVectorOfElementLocationLine().DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
                {
                    lengthToGash1 = connectedMember.GetFaceOffset() / requestedAngle.SafeSin() - commandConfig.CommandLength / 2;
                    lengthToGash2 = connectedMember.GetCutOffset() / requestedAngle.SafeSin() - commandConfig.CommandLength / 2;
                }
                else
                {
                    lengthToGash1 = connectedMember.GetCutOffset() / requestedAngle.SafeSin() - commandConfig.CommandLength / 2;
                    lengthToGash2 = connectedMember.GetFaceOffset() / requestedAngle.SafeSin() - commandConfig.CommandLength / 2;
                }

                // distanceFromStart + lipCutOffset => position of lip cut
                if (memberDirectionInverted)
                {
                    lengthToGash1 += tfAdd;
                }
                if (connectedInverted)
                {
                    lengthToGash2 += tfAdd;
                }

                // Example: joint 4, lipCutOffset 0.02, sides 0.1 and 0.06, tolerance 0.01, length
                // 0.1. This gives 3.91 and 4.09, spanning 0.28 with the half lengths, so both are
                // added plus ceil(0.08 / 0.1) = 1 cut at 4.00.
                double resultDistance1 = distanceFromStartAPI + lipCutOffset - lengthToGash1 - commandConfig.CommandTolerance;
                double resultDistance2 = distanceFromStartAPI + lipCutOffset + lengthToGash2 + commandConfig.CommandTolerance;

                if ((resultDistance2 + commandConfig.CommandLength / 2 - (resultDistance1 - commandConfig.CommandLength / 2)) > commandConfig.CommandLength)
                {
                    result.Add(new Tuple<double, string>(resultDistance1, commandConfig.CommandCode));
                    result.Add(new Tuple<double, string>(resultDistance2, commandConfig.CommandCode));
                    if (Math.Abs(resultDistance1 - resultDistance2) > commandConfig.CommandLength)
                    {
                        int numberOfCommands = (int)Math.Ceiling((Math.Abs(resultDistance1 - resultDistance2) - commandConfig.CommandLength) / commandConfig.CommandLength);
                        double dist = Math.Abs(resultDistance1 - resultDistance2) / (numberOfCommands + 1);

                        double lastdistanceForCut = resultDistance1;
                        for (int i = 0; i < numberOfCommands; i++)
                        {
                            lastdistanceForCut += dist;
                            result.Add(new Tuple<double, string>(lastdistanceForCut, commandConfig.CommandCode));
                        }
                    }
                }
                else
                {
                    // When the span fits one command, a single cut goes at the midpoint of the two
                    // positions.
                    result.Add(new Tuple<double, string>((resultDistance1 + resultDistance2) / 2, commandConfig.CommandCode));
                }
            }
            else
            {
                result.Add(new Tuple<double, string>(distanceFromStartAPI + lipCutOffset, commandConfig.CommandCode));
            }
        }

        /// <summary>
        /// Angle from this member's facing to the connected member's direction, measured about
        /// LeftDirection × upDirection. The direction is made to point down toward lower Z; for
        /// level curves it is made to agree with LeftDirection.
        /// </summary>
        private static double GetSlopeFromTFAddition(CNCElement connectedMember, CNCElement member, XYZ LeftDirection, XYZ upDirection)
        {


            XYZ up = LeftDirection.CrossProduct(upDirection);

            XYZ tempConnectionVectorOfCurve = connectedMember.CurveOfInstance.GetVectorOfCurve();

            XYZ end = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0);
            XYZ start = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1);

            // Endpoint 0 higher than endpoint 1 flips the vector, so it always runs from the
            // higher end to the lower end.
            if (!end.Z.IsDoublesEqual(start.Z))
            {
                if (end.Z > start.Z)
                    tempConnectionVectorOfCurve = tempConnectionVectorOfCurve.Negate();
            }
            else
            {
                if (LeftDirection.DotProduct(tempConnectionVectorOfCurve) < 0)
                    tempConnectionVectorOfCurve = tempConnectionVectorOfCurve.Negate();
            }

            // Revit's AngleOnPlaneTo gives a value from 0 to 2π, which AddAndIfNeededRecalulate
            // compares with π.
            return member.InstanceElement.FacingOrientation.AngleOnPlaneTo(tempConnectionVectorOfCurve, up);
        }

        /// <summary>
        /// Precedence is the command enum through the lookup, then the external code, then the
        /// empty string. A lookup that throws also yields the empty string.
        /// </summary>
        public string GetCncCommandCode(Func<CncCommand, CncCommandInfo> GetCncCommandInfo)
        {
            try
            {
                if (CncCommandForCode != CncCommand.NONE)
                {
                    return GetCncCommandInfo(CncCommandForCode).CommandCode;
                }
                else if (!string.IsNullOrWhiteSpace(ExternalCommandCode))
                {
                    return ExternalCommandCode;
                }
            }
            catch
            { }
            return "";
        }


        /// <summary>
        /// True only when both slopes are near multiples of a right angle; End_Truss is then
        /// skipped.
        /// </summary>
        private bool IsConnectionPerpendicullar(CNCElement connectedMember)
        {
            return IsNearRightAngleMultiple(this.Slope) && IsNearRightAngleMultiple(connectedMember.Slope);
        }

        private static bool IsNearRightAngleMultiple(double slope)
        {
            // The slope is rounded to 5 decimals, and the remainder mod π/2 must lie within 0.001
            // of either bound. For example, 3.1416 and −1.5708 pass, while 0.7854 does not. C# %
            // keeps the sign of the slope, which is why Abs is applied.
            double remainder = Math.Abs(Math.Round(slope, 5) % (Math.PI / 2));
            return remainder < 0.001 || Math.PI / 2 - remainder < 0.001;
        }

        /// <summary>
        /// Overwrites any earlier Tag. From then on, the offset getters return half the section
        /// height, tf returns 0, and the connection counts as sloped.
        /// </summary>
        public void SetIsRotatatedAndNotInFrameCenter()
        {
            Tag = "RotatedAndNotCenteredElemensOnFramePlane";
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the marker that SetIsRotatatedAndNotInFrameCenter
        /// writes.
        /// </summary>
        public bool IsRotatatedAndNotInFrameCenter()
        {
            return Tag == "RotatedAndNotCenteredElemensOnFramePlane";
        }
    }
}
