/*
 * Maps the connection type at a joint between two framing members to the ordered list of CNC
 * commands one member needs there, and sorts connection types into families.
 * GetCncCommandsFromConnection is the main table: a switch over the connection type, where the
 * isStud flag picks one of two command lists for each family. Only the PE_PE case reads geometry,
 * from the two members' curves, the left and up directions and the member's other connected
 * elements. GetCncCommandsFromConnectionInversed handles a few families itself and sends every
 * other type to the main table with isStud flipped. The remaining methods are fixed membership
 * tests over enum values, and the PE_PE branch and the End_Truss rule call some of them. Each
 * method reads only its arguments, and no state is shared between calls.
 */
using RalnoDor.ElementUtils.StorageClasses;
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.ElementExtentions.StorageClasses.CNC.DataClasses.Connections
{
    public static class CncConnectionTypeUtils
    {
        /// <summary>
        /// Every non-empty result starts with Dimple. Types with no case give an empty list.
        /// Exceptions are swallowed and the list built so far is returned. In PE_PE, Dimple is
        /// added only after the angles and the stud lookup are done, so a failure there returns an
        /// empty list.
        /// </summary>
        public static List<CncCommand> GetCncCommandsFromConnection(CncConnectionType connection
            , bool isStud
            , CNCElement member
            , CNCElement connectedMember
            , XYZ leftDirection
            , XYZ upDirection)
        {
            List<CncCommand> cncCommands = new List<CncCommand>();

            try
            {
                switch (connection)
                {
                // PE_PE is the only case that reads geometry. memberIndex picks the closest of the
                // four endpoint pairs, and Item2 holds the member's endpoint index. OrderBy is
                // stable, so on a tie the earlier entry wins. Example: member end 1 lies 0.01 from
                // connected end 0 and every other pair is farther, so memberIndex is 1.
                case CncConnectionType.PE_PE:
                    // SECTION - PE_PE
                    int memberIndex = new List<Tuple<double, int>>() {
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(0).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(0)), 0),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(0).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(1)), 0),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(1).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(0)), 1),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(1).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(1)), 1)
                        }.OrderBy(x => x.Item1).First().Item2;
                    XYZ memberVector = member.CurveOfInstance.GetVectorOfCurve();
                    // (memberIndex + 1) % 2 picks the other endpoint, so 0 becomes 1 and 1 becomes
                    // 0. memberVector1 is GetVector called on the joint end with the far end as
                    // argument. isMinus records whether this matches the curve's own vector.
                    XYZ memberVector1 = member.CurveOfInstance.GetEndPoint(memberIndex).GetVector(member.CurveOfInstance.GetEndPoint((memberIndex + 1) % 2));
                    bool isMinus = false;
                    if (memberVector.IsVectorsEqual(memberVector1))
                    {
                        isMinus = true;
                    }
                    // The plane comes from the cross product of the left and up directions and the
                    // origin. Only its Normal is read later, as the axis for the joint angle.
                    Plane memberPlane = PlaneUtils.NewPlane(leftDirection.CrossProduct(upDirection), XYZ.Zero);

                    // The distances are the same four as above, so the same closest pair wins, but
                    // Item2 now holds the connected member's endpoint index. In the example above
                    // connectedMemberIndex is 0, so the two indices name the ends that meet.
                    int connectedMemberIndex = new List<Tuple<double, int>>() {
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(0).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(0)), 0),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(0).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(1)), 1),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(1).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(0)), 0),
                        new Tuple<double, int>(member.CurveOfInstance.GetEndPoint(1).DistanceTo(connectedMember.CurveOfInstance.GetEndPoint(1)), 1)
                        }.OrderBy(x => x.Item1).First().Item2;
                    XYZ connectedMemberVector = connectedMember.CurveOfInstance.GetVectorOfCurve();
                    XYZ connectedMemberVector1 = connectedMember.CurveOfInstance.GetEndPoint(connectedMemberIndex).GetVector(connectedMember.CurveOfInstance.GetEndPoint((connectedMemberIndex + 1) % 2));
                    // The member's match only sets isMinus. Here the connected member's curve
                    // vector is negated instead, and that negated vector is what GetMinAngle
                    // compares with leftDirection further down.
                    if (connectedMemberVector.IsVectorsEqual(connectedMemberVector1))
                    {
                        connectedMemberVector = connectedMemberVector.Negate();
                    }
                    // memberAngle and connectedMemberAngle are both taken against leftDirection.
                    // Comparing them decides between Lip_Cut and Swage.
                    var memberAngle = AngleUtils.GetMinAngle(memberVector, leftDirection);
                    var cross = memberVector.CrossProduct(connectedMemberVector).Normalize();
                    cross = memberVector1.CrossProduct(connectedMemberVector1).Negate().Normalize();
                    var angle = 0d;
                    if (isMinus)
                    {
                        angle = memberVector1.AngleOnPlaneTo(connectedMemberVector1, cross);
                    }
                    else
                    {
                        angle = connectedMemberVector1.AngleOnPlaneTo(memberVector1, cross);
                    }
                    // The angle is measured about the plane normal, and AngleOnPlaneTo gives
                    // radians in [0, 2π). When leftDirection points along memberVector1 (positive
                    // dot product), the sweep runs from the member to the connected member.
                    // Otherwise it runs the other way.
                    if (leftDirection.DotProduct(memberVector1) > 0)
                    {
                        angle = memberVector1.AngleOnPlaneTo(connectedMemberVector1, memberPlane.Normal);
                    }
                    else
                    {
                        angle = connectedMemberVector1.AngleOnPlaneTo(memberVector1, memberPlane.Normal);
                    }
                    var connectedMemberAngle = AngleUtils.GetMinAngle(connectedMemberVector, leftDirection);
                    // Example: an angle of π/2 gives true, and 3π/2 gives false.
                    bool isNegative = angle < Math.PI;

                    // isStudWithPLB becomes true only when the member has at least two connected
                    // elements and a stud among them lies near the connected member with an
                    // end-to-end connection type. With one connected element, or no studs, it
                    // stays false.
                    bool isStudWithPLB = false;
                    if (member.ConnectedElements.Count > 1)
                    {
                        List<CNCElement> studs = member.ConnectedElements.FindAll(x => x.MemberType.IsStud());
                        if (studs.Count > 0)
                        {
                            // Studs are kept only when their PointOfInstance is within 0.06 model
                            // units of the connected member's PointOfInstance.
                            studs = studs.FindAll(x => x.PointOfInstance.DistanceTo(connectedMember.PointOfInstance) < 0.06).ToList();
                            isStudWithPLB = studs.Any(x => IsEndToEndConnection(x.TypeOfConnection));
                        }
                    }

                    cncCommands.Add(CncCommand.Dimple);
                    // Both branches of isNegative apply the same rule. With a nearby end-to-end
                    // stud the result is Lip_Cut. Otherwise it is Lip_Cut when memberAngle is
                    // smaller than connectedMemberAngle, and Swage when it is not.
                    if (isNegative)
                    {
                        if (!isStudWithPLB)
                        {
                            if (memberAngle < connectedMemberAngle)
                            {
                                cncCommands.Add(CncCommand.Lip_Cut);
                            }
                            else
                            {
                                cncCommands.Add(CncCommand.Swage);
                            }
                        }
                        else
                        {
                            cncCommands.Add(CncCommand.Lip_Cut);
                        }
                    }
                    else if (!isStudWithPLB)
                    {
                        if (memberAngle < connectedMemberAngle)
                        {
                            cncCommands.Add(CncCommand.Lip_Cut);
                        }
                        else
                        {
                            cncCommands.Add(CncCommand.Swage);
                        }
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Lip_Cut);
                    }
                    // End_Truss is added only for a bent joint. Example: an angle of π/2 adds it,
                    // while 0 or π does not.
                    if (!AngleUtils.Is0Or180(angle))
                    {
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    break;

                // For end-to-end joints on the same line the result is Dimple alone, whatever the
                // value of isStud.
                case CncConnectionType.EESS:
                case CncConnectionType.EEPP:
                    // SECTION - EESS, EEPP
                    cncCommands.Add(CncCommand.Dimple);
                    break;

                // For a stud the list is Dimple, Swage, End_Truss. Otherwise it is Dimple, Lip_Cut
                // and an optional End_Truss.
                case CncConnectionType.SBE_PEL:
                case CncConnectionType.STE_PEL:
                case CncConnectionType.SBE_PML:
                case CncConnectionType.STE_PML:
                    // SECTION - SBE_PEL, STE_PEL, SBE_PML, STE_PML
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        // IsPlateEndToMiddleConnection is false for these four types, so End_Truss
                        // here depends only on IsPlateOneOfEndPoints.
                        cncCommands.Add(CncCommand.Lip_Cut);
                        // RULE - ADD END TRUSS FOR END POINT OF PLATE ON CASES LIKE SBE_PEL, STE_PEL, SBE_PML, STE_PML, SM_SEEL.
                        if (IsPlateEndPointParticipatingInConnection(connection))
                        {
                            cncCommands.Add(CncCommand.End_Truss);
                        }
                    }
                    break;

                // For a stud the list is Dimple, Swage, End_Truss. Otherwise it is Dimple and
                // Notch, with no End_Truss.
                case CncConnectionType.SBE_PEN:
                case CncConnectionType.STE_PEN:
                    // SECTION - SBE_PEN, STE_PEN
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Notch);
                    }
                    break;

                // For a stud the list is Dimple, Lip_Cut, Notch, End_Truss. Otherwise it is Dimple
                // and Swage.
                case CncConnectionType.SBE_PMN:
                case CncConnectionType.STE_PMN:
                    // SECTION - SBE_PMN, STE_PMN
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                        cncCommands.Add(CncCommand.Notch);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                    }
                    break;

                // The stud-to-stud types ending in EL give a stud Dimple and Lip_Cut. A non-stud
                // gets Dimple, Swage, End_Truss.
                case CncConnectionType.SM_SSEL:
                case CncConnectionType.SM_SEEL:
                    // SECTION - SM_SSEL, SM_SEEL
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    break;

                // Here the stud list is only Dimple and Swage, and the non-stud list has four
                // commands ending in End_Truss.
                case CncConnectionType.SM_PSEL:
                case CncConnectionType.SM_PSEN:
                case CncConnectionType.SM_PEEL:
                case CncConnectionType.SM_PEEN:
                case CncConnectionType.SM_SSEN:
                case CncConnectionType.SM_SEEN:
                    // SECTION - SM_PSEL, SM_PSEN, SM_PEEL, SM_PEEN, SM_SSEN, SM_SEEN
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                        cncCommands.Add(CncCommand.Notch);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    break;

                // These are the same lists as the group above, except the non-stud side gets no
                // End_Truss.
                case CncConnectionType.SM_PML:
                case CncConnectionType.SM_PMN:
                case CncConnectionType.SM_SML:
                case CncConnectionType.SM_SMN:
                    // SECTION - SM_PML, SM_PMN, SM_SML, SM_SMN
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                        cncCommands.Add(CncCommand.Notch);
                    }
                    break;

                // Types with no case, such as SBE_PMN's counterparts not listed above, add
                // nothing, so the caller gets an empty list.
                default:
                    break;
                }
            }
            catch { }

            return cncCommands;
        }

        /// <summary>
        /// Only six types are handled here. Every other type, PE_PE included, goes to
        /// GetCncCommandsFromConnection with isStud negated. Any list built before an exception is
        /// returned, as in the main method.
        /// </summary>
        public static List<CncCommand> GetCncCommandsFromConnectionInversed(CncConnectionType connection
            , bool isStud
            , CNCElement member
            , CNCElement connectedMember
            , XYZ leftDirection
            , XYZ upDirection)
        {
            List<CncCommand> cncCommands = new List<CncCommand>();

            try
            {
                switch (connection)
                {
                // Compared with the main table for these types, the lists are swapped and changed.
                // A stud gets Dimple, Lip_Cut, Notch, End_Truss. A non-stud gets Dimple, Swage and
                // the optional End_Truss.
                case CncConnectionType.SBE_PEL:
                case CncConnectionType.STE_PEL:
                case CncConnectionType.SBE_PML:
                case CncConnectionType.STE_PML:
                    // SECTION - SBE_PEL, STE_PEL, SBE_PML, STE_PML
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                        cncCommands.Add(CncCommand.Notch);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Swage);
                        // RULE - ADD END TRUSS FOR END POINT OF PLATE ON CASES LIKE SBE_PEL, STE_PEL, SBE_PML, STE_PML, SM_SEEL.
                        if (IsPlateEndPointParticipatingInConnection(connection))
                        {
                            cncCommands.Add(CncCommand.End_Truss);
                        }
                    }
                    break;

                // SM_PSEL and SM_PEEL are the only plate-to-stud types with their own inverse
                // lists. A stud gets Dimple and Lip_Cut, and a non-stud gets Dimple and End_Truss.
                case CncConnectionType.SM_PSEL:
                case CncConnectionType.SM_PEEL:
                    // SECTION - SM_PSEL, SM_PEEL
                    if (isStud)
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.Lip_Cut);
                    }
                    else
                    {
                        cncCommands.Add(CncCommand.Dimple);
                        cncCommands.Add(CncCommand.End_Truss);
                    }
                    break;

                // The flag is flipped before the call. Example: SBE_PEN with isStud true returns
                // Dimple and Notch, which is the main table's non-stud list. PE_PE does not read
                // isStud, so its result is unchanged. Exceptions inside the callee are caught
                // there.
                default:
                    return GetCncCommandsFromConnection(connection, !isStud, member, connectedMember, leftDirection, upDirection);
                }
            }
            catch { }

            return cncCommands;
        }

        /// <summary>
        /// Returns false whenever isInverse is false. Otherwise it is true only for the listed
        /// command and type pairs, and Dimple and End_Truss are always false. Example: Lip_Cut with
        /// SM_PSEL gives true, while Lip_Cut with SM_PSEN gives false.
        /// </summary>
        public static bool CommandIsAtElementStartOrEnd(bool isInverse, CncCommand cncCommand, CncConnectionType cncConnectionType, bool isStud)
        {
            if (isInverse == false)
                return false;

            switch (cncCommand)
            {
                // These six types are exactly the ones GetCncCommandsFromConnectionInversed
                // handles itself, and each of its lists for them can contain Lip_Cut.
                case CncCommand.Lip_Cut:
                    if (cncConnectionType == CncConnectionType.SM_PSEL
                        || cncConnectionType == CncConnectionType.SM_PEEL
                        || cncConnectionType == CncConnectionType.SBE_PEL
                        || cncConnectionType == CncConnectionType.STE_PEL
                        || cncConnectionType == CncConnectionType.SBE_PML
                        || cncConnectionType == CncConnectionType.STE_PML)
                        return true;
                    break;

                // The four stud-end types are the only ones whose inverse list contains Notch, in
                // the stud case.
                case CncCommand.Notch:
                    if (cncConnectionType == CncConnectionType.SBE_PEL
                        || cncConnectionType == CncConnectionType.STE_PEL
                        || cncConnectionType == CncConnectionType.SBE_PML
                        || cncConnectionType == CncConnectionType.STE_PML)
                        return true;
                    break;

                // Swage gets the same four types, since the inverse method gives Swage to a
                // non-stud member of these types.
                case CncCommand.Swage:
                    if (cncConnectionType == CncConnectionType.SBE_PEL
                        || cncConnectionType == CncConnectionType.STE_PEL
                        || cncConnectionType == CncConnectionType.SBE_PML
                        || cncConnectionType == CncConnectionType.STE_PML)
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// True for seven types: the four SBE and STE types ending in EL or EN, EEPP, EESS and
        /// PE_PE. The mid-plate types ending in ML or MN are not included. The PE_PE branch uses
        /// this test on nearby studs.
        /// </summary>
        public static bool IsEndToEndConnection(CncConnectionType connection)
        {
            try
            {
                if (connection == CncConnectionType.SBE_PEL
                    || connection == CncConnectionType.SBE_PEN
                    || connection == CncConnectionType.STE_PEL
                    || connection == CncConnectionType.STE_PEN
                    || IsEndToEndOnSameLineConnection(connection)
                    || connection == CncConnectionType.PE_PE
                    )
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// True for the six SM types whose connected member is a stud: SSEL, SSEN, SEEL, SEEN, SML
        /// and SMN.
        /// </summary>
        public static bool IsStudWithStudConnection(CncConnectionType connection)
        {
            try
            {
                if (connection == CncConnectionType.SM_SSEL
                    || connection == CncConnectionType.SM_SSEN
                    || connection == CncConnectionType.SM_SEEL
                    || connection == CncConnectionType.SM_SEEN
                    || connection == CncConnectionType.SM_SML
                    || connection == CncConnectionType.SM_SMN
                    )
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// True only for EEPP and EESS. IsEndToEndConnection includes this test.
        /// </summary>
        public static bool IsEndToEndOnSameLineConnection(CncConnectionType connection)
        {
            try
            {
                if (connection == CncConnectionType.EEPP
                    || connection == CncConnectionType.EESS
                    )
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Covers the four SBE and STE types ending in ML or MN, plus the eight SM types that
        /// IsPlateEndToMiddleConnection accepts, for twelve in all.
        /// </summary>
        public static bool IsEndPointToMiddleConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SBE_PML
                    || cncConnectionType == CncConnectionType.SBE_PMN
                    || cncConnectionType == CncConnectionType.STE_PML
                    || cncConnectionType == CncConnectionType.STE_PMN
                    || cncConnectionType.IsPlateEndToMiddleConnection()
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Only the four SM types ending in EEL or SEL are accepted. Their EN counterparts return
        /// false.
        /// </summary>
        internal static bool IsPlateSwageConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SM_PEEL
                    || cncConnectionType == CncConnectionType.SM_PSEL
                    || cncConnectionType == CncConnectionType.SM_SEEL
                    || cncConnectionType == CncConnectionType.SM_SSEL
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Eight types: the four SBE and STE mid-plate types, and the four SM stud types starting
        /// with SS or SE.
        /// </summary>
        internal static bool IsStudStartEndSwageConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SBE_PML
                    || cncConnectionType == CncConnectionType.SBE_PMN
                    || cncConnectionType == CncConnectionType.STE_PML
                    || cncConnectionType == CncConnectionType.STE_PMN
                    || cncConnectionType == CncConnectionType.SM_SSEL
                    || cncConnectionType == CncConnectionType.SM_SSEN
                    || cncConnectionType == CncConnectionType.SM_SEEL
                    || cncConnectionType == CncConnectionType.SM_SEEN
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// The set is the same eight SM types that IsPlateLipCutStartendConnection and
        /// IsPlateEndToMiddleConnection test, so all three agree for every value.
        /// </summary>
        internal static bool IsPlateStartNotchConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SM_PSEL
                    || cncConnectionType == CncConnectionType.SM_PSEN
                    || cncConnectionType == CncConnectionType.SM_PEEL
                    || cncConnectionType == CncConnectionType.SM_PEEN
                    || cncConnectionType == CncConnectionType.SM_SSEL
                    || cncConnectionType == CncConnectionType.SM_SSEN
                    || cncConnectionType == CncConnectionType.SM_SEEL
                    || cncConnectionType == CncConnectionType.SM_SEEN
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// It accepts the same eight SM types as IsPlateStartNotchConnection.
        /// </summary>
        public static bool IsPlateLipCutStartendConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SM_PSEL
                    || cncConnectionType == CncConnectionType.SM_PSEN
                    || cncConnectionType == CncConnectionType.SM_PEEL
                    || cncConnectionType == CncConnectionType.SM_PEEN
                    || cncConnectionType == CncConnectionType.SM_SSEL
                    || cncConnectionType == CncConnectionType.SM_SSEN
                    || cncConnectionType == CncConnectionType.SM_SEEL
                    || cncConnectionType == CncConnectionType.SM_SEEN
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// True only for the four SM types ending in ML or MN.
        /// </summary>
        public static bool IsMiddleToMiddleConnection(CncConnectionType connection)
        {
            try
            {
                if (connection == CncConnectionType.SM_PML
                    || connection == CncConnectionType.SM_PMN
                    || connection == CncConnectionType.SM_SML
                    || connection == CncConnectionType.SM_SMN
                    )
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// This is an extension method. IsEndPointToMiddleConnection and
        /// IsPlateEndPointParticipatingInConnection both call it.
        /// </summary>
        internal static bool IsPlateEndToMiddleConnection(this CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SM_PSEL
                    || cncConnectionType == CncConnectionType.SM_PSEN
                    || cncConnectionType == CncConnectionType.SM_PEEL
                    || cncConnectionType == CncConnectionType.SM_PEEN
                    || cncConnectionType == CncConnectionType.SM_SSEL
                    || cncConnectionType == CncConnectionType.SM_SSEN
                    || cncConnectionType == CncConnectionType.SM_SEEL
                    || cncConnectionType == CncConnectionType.SM_SEEN
                    )
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Drives the optional End_Truss in both command tables. It is true for the eight SM
        /// end-to-middle types, or whenever IsPlateOneOfEndPoints accepts the type.
        /// </summary>
        public static bool IsPlateEndPointParticipatingInConnection(this CncConnectionType cncConnectionType)
        {
            return cncConnectionType.IsPlateEndToMiddleConnection() || cncConnectionType.IsPlateOneOfEndPoints();
        }
    }
}
