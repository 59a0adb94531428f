using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Parts of solids, the solids of elements, and solids made.
    /// </summary>
    public static class SolidUtilities
    {
        public static List<Face> GetSolidFaces(Solid solid)
        {
            return solid.Faces.Cast<Face>().ToList();
        }

        /// <summary>
        /// The solids with faces of the element's geometry, its instances' placed where they stand, moved by the
        /// transform where it is not the identity.
        /// </summary>
        public static List<Solid> GetVisibleSolids(Element element, Transform transform)
        {
            return GetSolids(element.get_Geometry(new Options() { ComputeReferences = true }), null, transform);
        }

        /// <summary>
        /// A family instance's solids as its family makes them, before cuts and joins, placed where the instance stands
        /// and moved by the transform where it is not the identity; none for other elements.
        /// </summary>
        public static List<Solid> GetOriginalGeometryForFamilyInstance(Element element, Transform transform)
        {
            var instance = element as FamilyInstance;
            return instance == null ? new List<Solid>() : GetSolids(instance.GetOriginalGeometry(new Options()), instance.GetTransform(), transform);
        }

        /// <summary>
        /// A ball about the point: a half circle turned round its diameter.
        /// </summary>
        public static Solid CreateSphereAt(XYZ center, double radius)
        {
            var frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            var halfCircle = Arc.Create(center - XYZ.BasisZ * radius, center + XYZ.BasisZ * radius, center + XYZ.BasisX * radius);
            var loop = CurveLoop.Create(new List<Curve>() { halfCircle, Line.CreateBound(halfCircle.GetEndPoint(1), halfCircle.GetEndPoint(0)) });
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, new List<CurveLoop>() { loop }, 0, 2 * Math.PI);
        }

        private static List<Solid> GetSolids(GeometryElement geometry, Transform placement, Transform transform)
        {
            var solids = new List<Solid>();
            foreach (var item in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                if (item is Solid solid && solid.Faces.Size > 0)
                    solids.Add(placement == null ? solid : SolidUtils.CreateTransformed(solid, placement));
                else if (item is GeometryInstance instance)
                    solids.AddRange(GetSolids(instance.GetSymbolGeometry(), placement == null ? instance.Transform : placement * instance.Transform, null));
            }
            return transform == null || transform.IsIdentity ? solids : solids.Select(x => SolidUtils.CreateTransformed(x, transform)).ToList();
        }
    }
}
