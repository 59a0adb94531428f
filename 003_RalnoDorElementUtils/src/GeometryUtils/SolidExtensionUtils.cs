using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils.GeometryUtils
{
    /// <summary>
    /// The solids and meshes of an element's geometry, with the transforms that place them in the model.
    /// </summary>
    public static class SolidExtensionUtils
    {
        /// <summary>
        /// Adds the solids of the element's geometry and of its geometry instances, each with its instance's transform
        /// (null for the element's own), with skipEmptySolids leaving out solids without faces. The nested instances
        /// the predicate allows are looked into as well.
        /// </summary>
        public static void GetSolidsAndTransforms(Element element, ref List<Tuple<Transform, Solid>> solidsAndTransforms, bool skipEmptySolids, Options options, Predicate<Element> recursivePredicate)
        {
            AddSolids(element.get_Geometry(options), null, solidsAndTransforms, skipEmptySolids);
            foreach (var subcomponent in (element as FamilyInstance)?.GetSubComponents() ?? new List<Element>())
            {
                if (recursivePredicate != null && recursivePredicate(subcomponent))
                    GetSolidsAndTransforms(subcomponent, ref solidsAndTransforms, skipEmptySolids, options, recursivePredicate);
            }
        }

        private static void AddSolids(GeometryElement geometry, Transform transform, List<Tuple<Transform, Solid>> solidsAndTransforms, bool skipEmptySolids)
        {
            foreach (var geometryObject in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                if (geometryObject is Solid solid && (!skipEmptySolids || solid.Faces.Size > 0))
                    solidsAndTransforms.Add(new Tuple<Transform, Solid>(transform, solid));
                else if (geometryObject is GeometryInstance instance)
                    AddSolids(instance.GetSymbolGeometry(), transform == null ? instance.Transform : transform.Multiply(instance.Transform), solidsAndTransforms, skipEmptySolids);
            }
        }

        /// <summary>
        /// The meshes of the element's geometry and of its geometry instances, each with the transform that places it.
        /// </summary>
        public static List<Tuple<Transform, Mesh>> GetMeshAndTransforms(this Element element)
        {
            var meshes = new List<Tuple<Transform, Mesh>>();
            AddMeshes(element.get_Geometry(new Options()), Transform.Identity, meshes);
            return meshes;
        }

        private static void AddMeshes(GeometryElement geometry, Transform transform, List<Tuple<Transform, Mesh>> meshes)
        {
            foreach (var geometryObject in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                if (geometryObject is Mesh mesh)
                    meshes.Add(new Tuple<Transform, Mesh>(transform, mesh));
                else if (geometryObject is GeometryInstance instance)
                    AddMeshes(instance.GetSymbolGeometry(), transform.Multiply(instance.Transform), meshes);
            }
        }
    }
}
