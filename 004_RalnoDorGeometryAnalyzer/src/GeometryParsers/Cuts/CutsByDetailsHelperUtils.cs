/*
 * Static helpers that read Revit family instances acting as CNC details. They cover CNC
 * parameters, host and nesting relations to a beam element, and whether a detail cuts it. They
 * also give a location point and orientation that defer to a nested CNC Connector when one exists.
 * Most methods catch every exception and return a neutral value (empty string, false, -1, null or
 * Round), so callers must test results instead of expecting throws; IsHostedOrNested alone has no
 * try block.
 */
#region References

using System;
using System.Linq;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;

#endregion

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    public static class CutsByDetailsHelperUtils
    {
        /// <summary>
        /// With checkForCncType true, CNC Command is read only when CNC Type equals "bvx" ignoring
        /// case; any other type, or an exception, returns an empty string. With false, the command
        /// is read whatever the type.
        /// </summary>
        public static string GetDetailCommandName(this Element detail, bool checkForCncType = true)
        {
            string resultType = string.Empty;
            try
            {
                if (checkForCncType)
                {
                    var cncType = detail.GetParameter_InstanceOrType("CNC Type")
                        .GetParameterValueAsStringNotNullable(string.Empty)?.ToLower();

                    if ( cncType != "bvx")
                    {
                        return resultType;
                    }
                }

                resultType = detail.GetParameter_InstanceOrType("CNC Command")
                    .GetParameterValueAsStringNotNullable(string.Empty);
            }
            catch { }


            return resultType;
        }


        /// <summary>
        /// True when the detail's host is this element, when IsSubcomponent holds for the host and
        /// detail, or, as a fallback, when the detail's SuperComponent is hosted by this element.
        /// </summary>
        public static bool IsHostedOrNested(Element host, Element detail)
        {
            bool isHostedNested = (HostId(detail) == host.Id.IntegerValue || (host as FamilyInstance).IsSubcomponent(detail));

            if (!isHostedNested && detail is FamilyInstance)
            {
                FamilyInstance detailFi = detail as FamilyInstance;
                if(detailFi.SuperComponent != null)
                {
                    isHostedNested = HostId(detailFi.SuperComponent) == host.Id.IntegerValue;
                }
            }

            return isHostedNested;
        }

        /// <summary>
        /// Only the SuperComponent test of IsHostedOrNested: false for non-FamilyInstance details,
        /// for details without a SuperComponent, or on exception.
        /// </summary>
        public static bool IsNestedInsideHosted(Element host, Element detail)
        {
            bool isHostedNested = false;

            try
            {
                FamilyInstance detailFi = detail as FamilyInstance;
                if (detailFi?.SuperComponent != null)
                {
                    isHostedNested = HostId(detailFi.SuperComponent) == host.Id.IntegerValue;
                }
            }
            catch { }

            return isHostedNested;
        }

        /// <summary>
        /// The family name is compared to "cnc command" ignoring case. The point tested is the
        /// connector's location when one exists, otherwise the detail's own location.
        /// </summary>
        public static bool IsCncCommandConnectorAndInsideBoundings(IParsedElement host, Element detail)
        {
            try
            {
                FamilyInstance detailFi = detail as FamilyInstance;
                if (detailFi != null)
                {
                    if (detailFi.Symbol.Family.Name.ToLower() == "cnc command")
                    {
                        if (host.BP.IsPointInside(GetLocationPointByConnector(detailFi), true, PlaneUtils.TRESHOLD))
                        {
                            return true;
                        }
                    }
                }

            }
            catch { }

            return false;
        }

        /// <summary>
        /// -1 means no host: not a FamilyInstance, unhosted, or an exception.
        /// </summary>
        public static int HostId(Element detail)
        {
            try
            {
                if (detail is FamilyInstance && (detail as FamilyInstance).Host != null)
                {
                    return (detail as FamilyInstance).Host.Id.IntegerValue;
                }
            }
            catch { }

            return -1;
        }



        public static bool IsCutting(Element host, Element detail)
        {
            bool isCutting = false;
            try
            {
                // The non-short-circuit | runs both lookups. A UniqueId match in either the solid
                // or the void cutting list makes the result true, and an exception from either
                // leaves it false.
                isCutting =
                host.GetSolidCuttingElements().Any(x => detail.UniqueId == x.UniqueId)
                |
                host.GetInstanceVoidCuttingElements().Any(x => detail.UniqueId == x.UniqueId);
            }
            catch { }

            return isCutting;

        }

        public static FamilyInstance GetDetailsLocationConnector(FamilyInstance element)
        {
            try
            {
                // A match needs a non-null category with id -2009030, instance name "Connector"
                // and family name "CNC Connector", all compared exactly; no match, or an
                // exception, gives null.
                return element.GetSubComponents()?
                    .Find(x => x.Category != null 
                    && x is FamilyInstance && x.Category.Id.IntegerValue == -2009030 && (x as FamilyInstance).Name == "Connector"
                    && (x as FamilyInstance).Symbol.Family.Name == "CNC Connector") as FamilyInstance;

            }
            catch { }
            return null;
        }

        /// <summary>
        /// The connector's location overrides the element's own point; an exception returns null.
        /// </summary>
        public static XYZ GetLocationPointByConnector(FamilyInstance element)
        {
            try
            {
                XYZ point = LocationUtils.GetLocationPointPoint(element);

                FamilyInstance connectorDetail = GetDetailsLocationConnector(element);
                if (connectorDetail != null)
                {
                    point = LocationUtils.GetLocationPointPoint(connectorDetail);
                }

                return point;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Length is FacingOrientation and width is HandOrientation; both come from the connector
        /// when one is present.
        /// </summary>
        public static XYZ GetDetailLenghtDirection(FamilyInstance detail)
        {
            try
            {
                XYZ d = detail.FacingOrientation;

                FamilyInstance connectorDetail = GetDetailsLocationConnector(detail);
                if (connectorDetail != null)
                {
                    d = connectorDetail.FacingOrientation;
                }

                return d;
            }
            catch { }
            return null;
        }

        public static XYZ GetDetailWidthDirection(FamilyInstance detail)
        {
            try
            {
                XYZ w = detail.HandOrientation;

                FamilyInstance connectorDetail = GetDetailsLocationConnector(detail);
                if (connectorDetail != null)
                {
                    w = connectorDetail.HandOrientation;
                }

                return w;

            }
            catch { }
            return null;
        }

        /// <summary>
        /// Without a connector, the normal is the negated GetCrossProduct of length and width; with
        /// one, those are computed and then replaced by the connector transform's BasisZ.
        /// </summary>
        public static XYZ GetDetailNormal(FamilyInstance detail)
        {
            try
            {
                XYZ l = GetDetailLenghtDirection(detail);
                XYZ w = GetDetailWidthDirection(detail);
                XYZ n = l.GetCrossProduct(w).Negate();

                FamilyInstance connectorDetail = GetDetailsLocationConnector(detail);
                if (connectorDetail != null)
                {
                    n = connectorDetail.GetTransform().BasisZ;
                }

                return n;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The parameter falls back to "Round" when absent. "corner radius" and "square" map to
        /// their shapes ignoring case, while "rounded", every other value, or an exception, give
        /// Round.
        /// </summary>
        public static TenonShape GetShapeFromCNCShapeParameter(FamilyInstance tenonElement)
        {
            TenonShape tenonShape = TenonShape.Round;
            try
            {
                string tenonType =
                    tenonElement.GetParameter_InstanceOrType("CNC Shape")
                        .GetParameterValueAsStringNotNullable("Round");

                switch(tenonType.ToLower())
                {
                    case "corner radius": tenonShape = TenonShape.CornerRadius; break;
                    case "square": tenonShape = TenonShape.Square; break;
                    case "rounded": tenonShape  = TenonShape.Round; break;
                    default: tenonShape = TenonShape.Round; break;
                }

            }
            catch { }

            return tenonShape;
        }
    }
}
