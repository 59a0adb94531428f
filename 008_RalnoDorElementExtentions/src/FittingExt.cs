using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.MepUtils;
using RalnoDor.Global;

namespace RalnoDor.ElementExtentions
{
    public class FittingExt
    {
        /// <summary>
        /// Insert at each connector.
        /// </summary>
        /// <param name="mainConnector"></param>
        /// <param name="connectorSymbol"></param>
        /// <param name="document"></param>
        /// <param name="direction"></param>
        public static void InsertFittingConnectors(Connector mainConnector, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors, 
            ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            // Each step after placement has its own catch; a failed rotate removes the fitting,
            // while a failed move or connect leaves it placed but not aligned or connected.
            try
            {
                var element = mainConnector.Owner;
                if (element != null)
                {
                    Connector connector = mainConnector;
                    if (connector != null)
                    {
                        // 1. get connector basis vectors
                        XYZ connectorSource = ConnectorUtils.GetConnectorOrigin(connector);
                        if (connectorSource != null)
                        {
                            try
                            {
                                XYZ direction2 = connector.CoordinateSystem.BasisZ;
                                // A connector counts as vertical when the Z of its direction
                                // exceeds 0.0001; such connectors get no fitting when only
                                // horizontal ones are wanted.
                                if (onlyHorizontalConnectors && Math.Abs(direction2.Z) > 0.0001)
                                {
                                    return;
                                }

                                // reversing round shape check vecetor for placing fitting.
                                if (connectionType == FormExitCodes.WithSmallFlex)
                                {
                                    // The negated vector is not used later; the 180 degree turn
                                    // for small flex is applied inside RotateInsertedFitting
                                    // instead.
                                    direction2 = direction2.Negate();
                                }

                                fittingInstance = CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(document, connectorSource, connectorSymbol, StructuralType.NonStructural);
                                connected2 = connector;

                                List<Connector> fittingInstanceConnectors = ConnectorUtils.GetElementsMepConnectors(fittingInstance);

                                // rotate inserted round shape to facing orientation
                                // if could't find setup "Hand Orientation" parameter, selecct domeneting connector
                                try
                                {
                                    // Gets the original, not negated, connector direction, so the
                                    // flex flip happens only once.
                                    RotateInsertedFitting(document, element, connector.CoordinateSystem.BasisZ, connectorSource,
                                    fittingInstance, fittingInstanceConnectors, connectionType, check2SpaceElement);
                                }
                                catch
                                {
                                    ElementId placedId = fittingInstance.Id;
                                    fittingInstance = null;
                                    connected2 = null;
                                    document.Delete(placedId);
                                    return;
                                }

                                // move crossed elements by distance between origin and connector
                                // Relevant for fittings which origin doesn't match round shape connector
                                try
                                {
                                    // Runs after rotation so the offset from origin to connector
                                    // is measured in the final orientation.
                                    FittingUtils.MoveInsertedFittingByOriginDistanceToConnector(document, connector, connectorSource, fittingInstance, fittingInstanceConnectors);
                                }
                                catch
                                {
                                }

                                // Connect all connectors of inserted round shape to connectors of main element
                                try
                                {
                                    // Runs last so the fitting's connectors already sit on the
                                    // main connector before the connect.
                                    ConnectorUtils.ConnectConnectorToNearestFittingConnector(connector, connectorSource, fittingInstanceConnectors);
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Insert fittings with check direction of direcrtion connector = vector in element, and connectors, which not in direction = vector collection.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="connectorSymbol"></param>
        /// <param name="document"></param>
        /// <param name="direction"></param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, 
            FormExitCodes connectionType, bool onlyHorizontalConnectors)
        {
            // Callers that do not need the last placed fitting or connector get them through
            // locals that are thrown away.
            FamilyInstance fittingInstance = null;
            Connector connected = null;
            InsertFittingConnectorsWithDirectionVectorOfConnector(elements, connectorSymbol, document, direction, connectionType, onlyHorizontalConnectors, ref fittingInstance, ref connected);
        }

        /// <summary>
        /// Insert fittings with check direction of direcrtion connector = vector in element, and connectors, which not in direction = vector collection.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="connectorSymbol"></param>
        /// <param name="document"></param>
        /// <param name="direction"></param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction,
            FormExitCodes connectionType, bool onlyHorizontalConnectors, ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            // With several elements and connectors, fittingInstance and connected2 hold only the
            // last fitting placed.
            if (elements != null && elements.Count > 0 && connectorSymbol != null)
            {
                try
                {
                    foreach (Element element in elements)
                    {
                        // Elements without a level are skipped, presumably because placement needs
                        // one.
                        if (element != null && LevelUtils.GetLevel(element, false) != null)
                        {
                            var connectors = ConnectorUtils.GetConnectors(element);

                            if (connectors != null && connectors.Count > 0)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    // Only connectors whose flow direction matches the requested
                                    // one get a fitting.
                                    if (connector != null && connector.Direction == direction)
                                    {
                                        // I. Get connector main point
                                        XYZ connectorSource = ConnectorUtils.GetConnectorOrigin(connector);

                                        if (connectorSource != null)
                                        {
                                            try
                                            {
                                                // II. DEfine vector to insert spherical counter
                                                XYZ connectorBasis = connector.CoordinateSystem.BasisZ;
                                                // Uses the same 0.0001 vertical limit as
                                                // InsertFittingConnectors.
                                                if (onlyHorizontalConnectors && Math.Abs(connectorBasis.Z) > 0.0001)
                                                {
                                                    continue;
                                                }

                                                // reversing spherical check vecetor for placing fitting
                                                if (connectionType == FormExitCodes.WithSmallFlex)
                                                {
                                                    connectorBasis = connectorBasis.Negate();
                                                }

                                                // III. Now crossings system can insert a simple round shape with intersected Derection
                                                fittingInstance = CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(document, connectorSource, connectorSymbol, StructuralType.NonStructural);
                                                connected2 = connector;

                                                // IV. Get inserted round connectors
                                                List<Connector> fittingInstanceConnectors = ConnectorUtils.GetElementsMepConnectors(fittingInstance);

                                                // V. rotate inserted round shape to facing orientation (They must have parameter HAND orientation. If not, give excpetion.
                                                // If exception, select domin connector)
                                                try
                                                {
                                                    RotateInsertedFitting(document, element, connector.CoordinateSystem.BasisZ, connectorSource,
                                                        fittingInstance, fittingInstanceConnectors, connectionType, check2SpaceElement);
                                                }
                                                catch
                                                {
                                                }

                                                // VI. move crossed elements by distance between origin and connector
                                                // Relevant for fittings which origin doesn't match round shape connector
                                                try
                                                {
                                                    FittingUtils.MoveInsertedFittingByOriginDistanceToConnector(document, connector, connectorSource, fittingInstance, fittingInstanceConnectors);
                                                }
                                                catch
                                                {
                                                }

                                                // VII. Connect all connectors of inserted round shape to connectors of main element
                                                try
                                                {
                                                    ConnectorUtils.ConnectConnectorToNearestFittingConnector(connector, connectorSource, fittingInstanceConnectors);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private static void RotateInsertedFitting(Document document, Element e, XYZ insertionDirectionVector , XYZ origin,
            FamilyInstance fittingInstance, List<Connector> fittingConnectors, FormExitCodes smallConnectionType, bool check2SpaceElement = false)
        {
            if (fittingConnectors != null && fittingConnectors.Count > 0 && e != null)
            {
                Dictionary<int, Connector> inOutPerpendicular = ConnectorUtils.GetInOutConnector(fittingInstance, fittingConnectors);

                // Assumes e is a FamilyInstance; any other element throws here, and the caller's
                // catch then handles the unrotated fitting.
                XYZ directionPipe = (e as FamilyInstance).FacingOrientation.Normalize();
                if (check2SpaceElement)
                {
                    // A non-null vector toward the space element replaces the facing orientation
                    // as the reference direction.
                    XYZ directionPipe2SpaceElemnt = ElementInfoCS.GetVector2SpaceElement(e as FamilyInstance, false);

                    if (directionPipe2SpaceElemnt != null)
                    {
                        directionPipe = directionPipe2SpaceElemnt;
                    }
                }

                double angle = 0.0;
                // HandOrientation is always non-null for a placed instance, so the branch using
                // connector 1 is effectively not used; it would throw if the dictionary has no key
                // 1.
                if (fittingInstance.HandOrientation != null)
                {
                    // first rotation for rotaing in XY plane
                    angle = directionPipe.AngleOnPlaneTo(fittingInstance.HandOrientation, XYZ.BasisZ);
                }
                else
                {
                    // first rotation for rotaing in XY plane
                    angle = directionPipe.AngleOnPlaneTo(inOutPerpendicular[1].CoordinateSystem.BasisZ, XYZ.BasisZ);
                }
                // A connector is treated as sloped when its Z exceeds 0.001, which is ten times
                // the vertical limit used by the callers.
                if (Math.Abs(insertionDirectionVector.Z) > 0.001)
                {
                    // если вектор под углом к земле, то необходимо выполнить два поворота
                    // определяем угол поворта
                    double angle2 = insertionDirectionVector.AngleTo(XYZ.BasisX); // Horizontal basis is always X

                    //If fitting is inserted at small flexible connection, so I returned fitting by 180 degrees, so I should rotate straightJunction also by 180 degrees
                    if (smallConnectionType == FormExitCodes.WithSmallFlex)
                    {
                        angle2 += Math.PI;
                    }

                    // Tilts about a world Y axis through the origin; the 2 foot length only has to
                    // give a non-zero line.
                    XYZ moveD = new XYZ(0, 1, 0).Normalize();
                    XYZ point = origin + 2 * moveD;
                    Line axis = LineUtils.NewLineBound(origin, point);
                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, axis, angle2);

                    if (smallConnectionType == FormExitCodes.WithSmallFlex)
                    {
                        angle += Math.PI;
                    }

                    // The second turn goes around the connector direction itself, using the angle
                    // found in the XY plane.
                    moveD = insertionDirectionVector;
                    point = origin + 2 * moveD;
                    axis = LineUtils.NewLineBound(origin, point);
                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, axis, angle);
                }
                else
                {
                    // если вектор под не углом к земле, то необходимо выполнить один поворотов
                    // определяем угол между основания и вектора коннктора
                    double angle2 = fittingInstance.HandOrientation.AngleOnPlaneTo(insertionDirectionVector, XYZ.BasisZ);
                    // выполняем вращение
                    XYZ moveD = new XYZ(0, 0, 1).Normalize();
                    XYZ point = origin + 2 * moveD;
                    Line axis = LineUtils.NewLineBound(origin, point);

                    // Adding pi turns the fitting to face against the connector for small flex
                    // connections.
                    if (smallConnectionType == FormExitCodes.WithSmallFlex)
                    {
                        angle2 = angle2 + Math.PI;
                    }

                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, axis, angle2);
                }
            }
        }
    }
}
