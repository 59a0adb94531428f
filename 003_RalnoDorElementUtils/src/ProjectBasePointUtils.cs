/*
 * Computes project base point and survey point positions from the active project location
 * transform and the non-shared base point's east/west, north/south and elevation parameters. Some
 * methods combine both sources and others return only one.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.ElementUtils
{
    public static class ProjectBasePointUtils
    {
        public static XYZ GetProjectBaseCoordinate(Document document)
        {
            XYZ origin = new XYZ(0, 0, 0);
            XYZ pbPosition = document.ActiveProjectLocation.GetTotalTransform().OfPoint(origin);
            // In the Revit API, IsShared is true for the survey point, so this keeps the project
            // base point. Without one, the result is the transformed origin alone.
            var basePoint = CollectorUtils.GetElementsOfCategory(document, BuiltInCategory.OST_ProjectBasePoint).Cast<BasePoint>().FirstOrDefault(x => !x.IsShared);
            if (basePoint is not null)
            {
                var X = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_EASTWEST_PARAM);
                var Y = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM);
                var Z = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_ELEVATION_PARAM);
                pbPosition = new XYZ(pbPosition.X + X, pbPosition.Y + Y, pbPosition.Z + Z);
            }
            return pbPosition;
        }

        public static XYZ GetProjectSurveyPoint(Document document)
        {
            XYZ origin = new XYZ(0, 0, 0);
            XYZ pbPosition = document.ActiveProjectLocation.GetTotalTransform().OfPoint(origin);
            return pbPosition;
        }
        /// <summary>
        /// Returns the base point's raw parameter values with no location transform, or XYZ.Zero
        /// when there is no base point or reading fails.
        /// </summary>
        public static XYZ GetProjectBasePoint(Document document)
        {
            try
            {
                var basePoint = CollectorUtils.GetElementsOfCategory(document, BuiltInCategory.OST_ProjectBasePoint).Cast<BasePoint>().FirstOrDefault(x => !x.IsShared);
                if (basePoint is not null)
                {
                    var X = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_EASTWEST_PARAM);
                    var Y = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM);
                    var Z = basePoint.GetParameterValueAsDoubleNotNullable(BuiltInParameter.BASEPOINT_ELEVATION_PARAM);
                    return new XYZ(X, Y, Z);

                }
            }
            catch { }
            return XYZ.Zero;
        }

        public static XYZ GetTransformedByProjectSurveyPoint(Document document, XYZ point)
        {
            var PSP = document.ActiveProjectLocation.GetTotalTransform().OfPoint(point);
            return PSP;
        }

        /// <summary>
        /// Only the Z of the transformed point is kept. With a pure translation of +10 in Z, an
        /// elevation of 3 gives 13.
        /// </summary>
        public static double GetElevationByProjectSurveyPoint(Document doc, double elevation)
        {
            var XYZ = GetTransformedByProjectSurveyPoint(doc, new XYZ(0, 0, elevation));
            return XYZ.Z;
        }

    }
}
