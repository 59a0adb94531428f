// Stand-in of the Revit API (Autodesk.Revit.DB hosts and their neighbours): walls and floors with their inserts, floor
// types' layers, levels, openings, slab edges, parts, base points, links and tags. A floor's faces are those of the
// geometry handed to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        /// <summary>
        /// Host side: inserts of other hosts standing in this one without cutting it.
        /// </summary>
        public List<ElementId> Shadows { get; } = new List<ElementId>();

        /// <summary>
        /// The instances hosted here, with the openings, and the shadows, as asked.
        /// </summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            var inserts = Document.Elements.Where(x => (x as FamilyInstance)?.Host?.Id == Id || (addRectOpenings && (x as Opening)?.Host?.Id == Id)).Select(x => x.Id).ToList();
            if (includeShadows)
                inserts.AddRange(Shadows);
            return inserts;
        }
    }

    public enum FloorFace
    {
        Bottom = 0,
        Top = 1
    }

    public class SlabShapeEditor
    {
        /// <summary>
        /// Host side: whether the slab's shape has been edited.
        /// </summary>
        public bool IsEnabled { get; set; }
    }

    public class Floor : HostObject
    {
        private readonly List<ElementId> _spanDirectionSymbolIds = new List<ElementId>();

        /// <summary>
        /// Host side.
        /// </summary>
        public FloorType FloorType { get; set; }

        /// <summary>
        /// Host side: the angle of the span direction from the X axis.
        /// </summary>
        public double SpanDirectionAngle { get; set; }

        public SlabShapeEditor SlabShapeEditor { get; } = new SlabShapeEditor();

        /// <summary>
        /// Host side: the analytical model of a structural floor, where the host made one.
        /// </summary>
        public Structure.AnalyticalModel AnalyticalModel { get; set; }

        public Structure.AnalyticalModel GetAnalyticalModel() => AnalyticalModel;

        public IList<ElementId> GetSpanDirectionSymbolIds() => _spanDirectionSymbolIds;

        public override ElementId GetTypeId() => FloorType?.Id ?? ElementId.InvalidElementId;

        /// <summary>
        /// The point of the top or bottom face straight above or below the point, or null where the floor is not there.
        /// </summary>
        public XYZ GetVerticalProjectionPoint(XYZ point, FloorFace floorFace)
        {
            return ProjectVertically(point, floorFace)?.Item2;
        }

        /// <summary>
        /// The face's normal there; throws where the floor is not above or below the point.
        /// </summary>
        public XYZ GetNormalAtVerticalProjectionPoint(XYZ point, FloorFace floorFace)
        {
            var projection = ProjectVertically(point, floorFace) ?? throw new Exceptions.ArgumentException("The point does not project onto the floor.");
            return projection.Item1.ComputeNormal(projection.Item1.Project(projection.Item2).UVPoint);
        }

        private Tuple<Face, XYZ> ProjectVertically(XYZ point, FloorFace floorFace)
        {
            var faces = floorFace == FloorFace.Top ? HostObjectUtils.GetTopFaces(this) : HostObjectUtils.GetBottomFaces(this);
            foreach (var face in faces.Select(x => (Face)x.GeometryObject))
            {
                if (face.Intersect(Line.CreateUnbound(point, XYZ.BasisZ), out var results) == SetComparisonResult.Overlap)
                    return Tuple.Create(face, results.get_Item(0).XYZPoint);
            }
            return null;
        }
    }

    public class CompoundStructureLayer
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public CompoundStructureLayer(double width)
        {
            Width = width;
        }

        public double Width { get; }
    }

    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers;

        internal CompoundStructure(IEnumerable<CompoundStructureLayer> layers)
        {
            _layers = layers.ToList();
        }

        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();
    }

    public class FloorType : ElementType
    {
        /// <summary>
        /// Host side: the layers from top to bottom.
        /// </summary>
        public List<CompoundStructureLayer> Layers { get; } = new List<CompoundStructureLayer>();

        /// <summary>
        /// Host side.
        /// </summary>
        public bool IsFoundationSlab { get; set; }

        public CompoundStructure GetCompoundStructure() => new CompoundStructure(Layers);
    }

    /// <summary>
    /// Faces of hosts: a top face looks up, a bottom face down.
    /// </summary>
    public static class HostObjectUtils
    {
        public static IList<Reference> GetTopFaces(HostObject hostObject) => Faces(hostObject, 1);

        public static IList<Reference> GetBottomFaces(HostObject hostObject) => Faces(hostObject, -1);

        private static IList<Reference> Faces(HostObject hostObject, int side)
        {
            return GeometryElement.Solids(hostObject.get_Geometry(new Options()), null).SelectMany(x => x.Item2.Faces.Faces).OfType<PlanarFace>()
                .Where(x => x.FaceNormal.Z * side > 1e-6).Select(x => x.Reference).ToList();
        }
    }

    public class Level : Element
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public double Elevation { get; set; }

        /// <summary>
        /// The elevation from the project's origin, which is the origin the stand-in's elevations are given from.
        /// </summary>
        public double ProjectElevation => Elevation;
    }

    public partial class Opening : Element
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Element Host { get; set; }
    }

    public class DividedSurface : Element
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Element Host { get; set; }
    }

    /// <summary>
    /// The edge of a slab, swept along edges of the floor.
    /// </summary>
    public class SlabEdge : Element
    {
    }

    public class ReferencePlane : Element
    {
    }

    public class TextNoteType : ElementType
    {
    }

    public class BasePoint : Element
    {
        /// <summary>
        /// Host side: true for the survey point, false for the project base point.
        /// </summary>
        public bool IsShared { get; set; }
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
        }

        public ElementId HostElementId { get; }
    }

    /// <summary>
    /// A part made of an element, or of another part where a part is divided.
    /// </summary>
    public class Part : Element
    {
        /// <summary>
        /// Host side: the elements the part is made of.
        /// </summary>
        public List<ElementId> SourceElementIds { get; } = new List<ElementId>();

        public ICollection<LinkElementId> GetSourceElementIds() => SourceElementIds.Select(x => new LinkElementId(x)).ToList();
    }

    public static class PartUtils
    {
        /// <summary>
        /// Whether parts are made of the element.
        /// </summary>
        public static bool HasAssociatedParts(Document document, ElementId elementId)
        {
            return document.Elements.OfType<Part>().Any(x => x.SourceElementIds.Contains(elementId));
        }
    }

    public class RevitLinkInstance : Instance
    {
        /// <summary>
        /// Host side: the linked document.
        /// </summary>
        public Document LinkDocument { get; set; }

        public Document GetLinkDocument() => LinkDocument;
    }

    public enum TagMode
    {
        TM_ADDBY_CATEGORY = 0,
        TM_ADDBY_MULTICATEGORY = 1,
        TM_ADDBY_MATERIAL = 2
    }

    public enum TagOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class IndependentTag : Element
    {
        public ElementId OwnerViewId { get; private set; }

        public ElementId TaggedLocalElementId { get; private set; }

        public bool HasLeader { get; private set; }

        public TagOrientation TagOrientation { get; private set; }

        public XYZ TagHeadPosition { get; private set; }

        /// <summary>
        /// Tags the referenced element in the view; throws where the view or the element is not in the document.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            if (!(document.GetElement(ownerDBViewId) is View))
                throw new Exceptions.ArgumentException("The view is not in the document.");
            if (document.GetElement(referenceToTag) == null)
                throw new Exceptions.ArgumentException("The element to tag is not in the document.");
            return document.AddElement(new IndependentTag() { OwnerViewId = ownerDBViewId, TaggedLocalElementId = referenceToTag.ElementId, HasLeader = addLeader, TagOrientation = tagOrientation, TagHeadPosition = pnt });
        }
    }

    public class Phase : Element
    {
    }

    public class AssemblyInstance : Element
    {
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum AnalyticalCurveType
    {
        ActualCurves = 0,
        ApproximatedCurves = 1
    }

    public class AnalyticalModel
    {
        private readonly List<Curve> _curves;

        /// <summary>
        /// Host side: the analytical curves.
        /// </summary>
        public AnalyticalModel(IEnumerable<Curve> curves)
        {
            _curves = curves.ToList();
        }

        public IList<Curve> GetCurves(AnalyticalCurveType curveType) => _curves.ToList();
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// Imported by the files; none of its members is used.
    /// </summary>
    public class AnalysisDisplayStyle : Element
    {
    }
}
