/*
 * Builds elements for the tests: an axis-aligned box solid from two corners, an extension that
 * gives any element that box as its geometry and returns the element for chaining, categories
 * named after the built-in enum, and family symbols added to a document together with their
 * family.
 */
using Autodesk.Revit.DB;
using RalnoDor.Tests.Geometry;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Elements as the host's model would hold them.
    /// </summary>
    public static class Model
    {
        /// <summary>
        /// The solid between the corners, its faces looking out.
        /// </summary>
        public static Solid Box(XYZ min, XYZ max)
        {
            // The faces come in this order: bottom, top, front at min y, back at max y, left at
            // min x, and right at max x.
            double x0 = min.X, y0 = min.Y, z0 = min.Z, x1 = max.X, y1 = max.Y, z1 = max.Z;
            return new Solid(new[]
            {
                Shapes.Face(new XYZ(x0, y0, z0), new XYZ(x0, y1, z0), new XYZ(x1, y1, z0), new XYZ(x1, y0, z0)),
                Shapes.Face(new XYZ(x0, y0, z1), new XYZ(x1, y0, z1), new XYZ(x1, y1, z1), new XYZ(x0, y1, z1)),
                Shapes.Face(new XYZ(x0, y0, z0), new XYZ(x1, y0, z0), new XYZ(x1, y0, z1), new XYZ(x0, y0, z1)),
                Shapes.Face(new XYZ(x0, y1, z0), new XYZ(x0, y1, z1), new XYZ(x1, y1, z1), new XYZ(x1, y1, z0)),
                Shapes.Face(new XYZ(x0, y0, z0), new XYZ(x0, y0, z1), new XYZ(x0, y1, z1), new XYZ(x0, y1, z0)),
                Shapes.Face(new XYZ(x1, y0, z0), new XYZ(x1, y1, z0), new XYZ(x1, y1, z1), new XYZ(x1, y0, z1))
            });
        }

        public static T WithBox<T>(this T element, XYZ min, XYZ max) where T : Element
        {
            // The element's geometry is replaced by a single box solid. Returning the element with
            // its own type lets a call such as Insert(...).WithBox(...) stay typed as a
            // FamilyInstance.
            element.SetGeometry(new GeometryElement(new[] { Box(min, max) }));
            return element;
        }

        /// <summary>
        /// The name drops the first four characters of the enum name, so OST_Doors becomes "Doors".
        /// </summary>
        public static Category Category(BuiltInCategory category) => new Category(category, category.ToString().Substring(4));

        public static FamilySymbol Symbol(Document document, string family, string type)
        {
            // Both the new family and its symbol are added to the document, and the symbol takes
            // the given type name.
            return document.AddElement(new FamilySymbol(document.AddElement(new Family() { Name = family }), type));
        }

        public static void AssertPoint(XYZ expected, XYZ actual) => Shapes.AssertPoint(expected, actual);
    }
}
