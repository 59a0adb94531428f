/*
 * Turns the edges of an element's solids, or of a single face, into curves. The element overloads
 * differ only in how the geometry options are built. All of them end in the Options overload,
 * which gathers transform-solid pairs and walks each face's edge loops. Each method catches any
 * exception and returns the curves collected up to that point.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace RalnoDor.ElementUtils.GeometryUtils
{
    public static class EdgeExtensionUtils
    {
        public static List<Curve> GetEdgesAsCurves(this Element el, View v, Predicate<Element> recursivePredicate = null)
        {
            List<Curve> curvesResult = new List<Curve>();
            // Only View is set on the new Options; the other option settings keep their defaults.
            var op = new Options();
            op.View = v;
            curvesResult = GetEdgesAsCurves(el, op, recursivePredicate);
            return curvesResult;
        }
        public static List<Curve> GetEdgesAsCurves(this Element el)
        {
            List<Curve> curvesResult = new List<Curve>();
            curvesResult = GetEdgesAsCurves(el, new Options(), null);
            return curvesResult;
        }
        /// <summary>
        /// Each edge curve is mapped through its pair's transform, unless that transform is null or
        /// identity, in which case the original curve object is kept. A throw partway through
        /// returns a partial list rather than none.
        /// </summary>
        public static List<Curve> GetEdgesAsCurves(this Element el, Options opt, Predicate<Element> recursivePredicate = null)
        {
            List<Curve> curvesResult = new List<Curve>();
            try
            {
                var solidsAndTransforms = new List<Tuple<Transform, Solid>>();
                SolidExtensionUtils.GetSolidsAndTransforms(el, ref solidsAndTransforms, true, opt, recursivePredicate);
                foreach (var tAndSol in solidsAndTransforms)
                    foreach (Face singleFace in tAndSol.Item2.Faces)
                    {
                        foreach (EdgeArray eArray in singleFace.EdgeLoops)
                        {
                            foreach (Edge edge in eArray)
                            {
                                Curve curve = edge.AsCurve();
                                if (tAndSol.Item1 != null && !tAndSol.Item1.IsIdentity)
                                    curvesResult.Add(curve.CreateTransformed(tAndSol.Item1));
                                else
                                    curvesResult.Add(curve);
                            }
                        }
                    }
            }
            catch { }
            return curvesResult;
        }

        /// <summary>
        /// No transform is applied, so the curves come out in whatever coordinates the face is in,
        /// appended in EdgeLoops order.
        /// </summary>
        public static List<Curve> GetEdgesAsCurves(this Face face)
        {
            List<Curve> curvesResult = new List<Curve>();
            try
            {
                foreach (EdgeArray eArray in face.EdgeLoops)
                {
                    curvesResult.AddRange(eArray.Cast<Edge>()
                        .Select(e => e.AsCurve()));
                }
            }
            catch { }
            return curvesResult;
        }
    }
}
