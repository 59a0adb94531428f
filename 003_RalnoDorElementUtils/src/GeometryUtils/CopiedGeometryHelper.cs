/*
 * Collects the faces of an element's solid geometry, along with stable reference strings for those
 * faces, and can fetch fresh faces later when the stored ones no longer answer. The constructor
 * records the view and the flags, then fills the lists by one of two paths. One path takes every
 * solid of positive volume, both at the top level and inside geometry instances. The other takes
 * only the single solid with the largest volume. Reading Faces regenerates the document. If there
 * are no stored faces or the first one throws, it re-reads the geometry and swaps in the faces
 * whose reference strings match. Every reader builds its geometry options the same way, from the
 * shared static view switch.
 */
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace RalnoDor.ElementUtils.GeometryUtils
{
    public class CopiedGeometryHelper : IDisposable
    {
        /// <summary>
        /// The readers fill _Faces directly, and it is public. Faces wraps it and refreshes first,
        /// so code that reads _Faces skips the regeneration and the re-match.
        /// </summary>
        public List<Face> _Faces;
        public List<Face> Faces
        {
            // Every read calls Refresh, which regenerates the document, so repeated reads in a
            // loop pay that cost each time.
            get { Refresh(); return _Faces; }
            set
            {
                _Faces = value;
            }
        }
        /// <summary>
        /// Holds one stable string for each collected face that had a reference.
        /// RefreshByReferences pairs References[i] with _Faces[i], so the two lists line up by
        /// index only when every collected face contributed a string.
        /// </summary>
        public List<string> References { get; set; }
        /// <summary>
        /// aFaces and aSolids gain entries on each collection and are never cleared here. Calling
        /// GetFacesAll again appends to them, while _Faces and References start over.
        /// </summary>
        public FaceArray aFaces = new FaceArray();
        public List<Solid> aSolids = new List<Solid>();
        /// <summary>
        /// T is the transform of the geometry the faces came from. It stays null for top-level
        /// solids, holds the instance transform for symbol faces, and holds the pair's transform in
        /// the largest-solid path.
        /// </summary>
        public Transform T;
        private List<GeometryObject> gObjects = new List<GeometryObject>();
        public View V;
        public GeometryElement oGeometry;

        public GeometryElement oGeometryElement;
        public Element oElement;
        private bool _getLines;
        public List<Line> Lines = new List<Line>();
        /// <summary>
        /// Static, so it switches every instance at once. When false, the view's detail level is
        /// copied into the options; when true, the options are bound to the view itself.
        /// </summary>
        public static bool SM_USE_VIEW_Geometry = false;
        /// <summary>
        /// Chooses between GetMaxSolid and GetFacesAllSolids, both at construction and when
        /// RefreshByReferences re-reads the geometry.
        /// </summary>
        public bool USE_SINGLE_SOLID_WITH_MAX_VOLUME = false;
        public CopiedGeometryHelper(Element oElement, View v, bool getLines = false, bool useSingleSolid = false)
        {
            USE_SINGLE_SOLID_WITH_MAX_VOLUME = useSingleSolid;
            V = v;
            _getLines = getLines;
            this.oElement = oElement;
            // Faces are collected right away, so oElement and V must be non-null here. V is read
            // for its detail level or set as the options view.
            GetFacesAll();
        }
        public void GetFacesAll()
        {
            if (!USE_SINGLE_SOLID_WITH_MAX_VOLUME)
                GetFacesAllSolids();
            else
                GetMaxSolid();
        }
        /// <summary>
        /// Keeps only the solid with the greatest volume. Example: volumes 2, 5 and 5 give the
        /// first 5 in listed order, because OrderByDescending keeps equal items in their original
        /// order. An empty result leaves _Faces and References empty and T null.
        /// </summary>
        public void GetMaxSolid()
        {
            _Faces = new List<Face>();
            References = new List<string>();
            T = null;
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            // Faces without a Reference add no stable string and cannot be matched again by
            // RefreshByReferences, so references must be computed.
            opt.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
                opt.DetailLevel = V.DetailLevel;
            else
                opt.View = V;

            var solidsAndTransforms = new List<Tuple<Transform, Solid>>();
            // Results come back through the ref list as transform-solid pairs.
            SolidExtensionUtils.GetSolidsAndTransforms(oElement, ref solidsAndTransforms, true, opt, null);
            var item = solidsAndTransforms.OrderByDescending(x => x.Item2.Volume).FirstOrDefault();
            if (item is not null)
            {
                T = item.Item1;
                if (item.Item2.Faces is not null)
                {
                    gObjects.Add(item.Item2);
                    aSolids.Add(item.Item2);
                    var iterFaces = item.Item2.Faces.ForwardIterator();
                    while (iterFaces.MoveNext())
                    {
                        if (AllowFace(iterFaces))
                        {
                            var f = (Face)iterFaces.Current;
                            _Faces.Add(f);
                            aFaces.Append(f);
                            if (f.Reference != null)
                                References.Add(f.Reference.ConvertToStableRepresentation(oElement.Document));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rejects anything that is not a Face and every HermiteFace, so those faces reach none of
        /// _Faces, aFaces or References.
        /// </summary>
        private static bool AllowFace(FaceArrayIterator iterFaces)
        {
            return iterFaces.Current is Face && iterFaces.Current is not HermiteFace;
        }
        /// <summary>
        /// Walks the element's geometry one level deep: top-level solids and lines, plus the solids
        /// and lines of each GeometryInstance's symbol geometry. Instances nested inside a symbol
        /// are not opened.
        /// </summary>
        public void GetFacesAllSolids()
        {
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
                opt.DetailLevel = V.DetailLevel;
            else
                opt.View = V;
            oGeometry = oElement.get_Geometry(opt);
            if (oGeometry != null)
                GC.SuppressFinalize(oGeometry);
            _Faces = new List<Face>();
            References = new List<string>();
            T = null;
            if (oGeometry != null)
            {
                foreach (GeometryObject gObject in oGeometry)
                {
                    if (gObject is Solid)
                    {
                        var s = (Solid)gObject;
                        // Solids without positive volume are skipped, so their faces never reach
                        // the lists.
                        if (s.Faces is not null && s.Volume > 0)
                        {
                            gObjects.Add(s);
                            aSolids.Add(s);
                            var iterFaces = s.Faces.ForwardIterator();
                            while (iterFaces.MoveNext())
                            {
                                if (AllowFace(iterFaces))
                                {
                                    var f = (Face)iterFaces.Current;
                                    _Faces.Add(f);
                                    aFaces.Append(f);
                                    if (f.Reference != null)
                                        References.Add(f.Reference.ConvertToStableRepresentation(oElement.Document));
                                }
                            }
                        }
                    }
                    if (gObject is Line && _getLines)
                    {
                        Lines.Add(gObject as Line);
                    }
                    if (gObject is GeometryInstance)
                    {
                        var gInst = (GeometryInstance)gObject;
                        // GetSymbolGeometry returns geometry in the symbol's own coordinates.
                        // gInst.Transform, stored in T below, maps it to the model.
                        oGeometryElement = gInst.GetSymbolGeometry();
                        if (oGeometryElement != null)
                        {
                            foreach (GeometryObject geometryObject in oGeometryElement)
                            {
                                if (geometryObject is Solid)
                                {
                                    var s = (Solid)geometryObject;
                                    if (s.Faces is not null & s.Volume > 0)
                                    {
                                        gObjects.Add(s);
                                        aSolids.Add(s);
                                        var iterFaces = s.Faces.ForwardIterator();
                                        while (iterFaces.MoveNext())
                                        {
                                            if (AllowFace(iterFaces))
                                            {
                                                var f = (Face)iterFaces.Current;
                                                _Faces.Add(f);
                                                aFaces.Append(f);
                                                if (f.Reference != null)
                                                    References.Add(f.Reference.ConvertToStableRepresentation(oElement.Document));
                                                // T is overwritten for each accepted face. With
                                                // several instances it ends as the transform of the
                                                // last instance that supplied a face, and faces from
                                                // earlier instances share that one value.
                                                T = gInst.Transform;
                                            }
                                        }
                                    }

                                }
                                // This check sits outside the Solid branch, so lines from inside
                                // instances are added too.
                                if (geometryObject is Line && _getLines)
                                {
                                    Lines.Add(geometryObject as Line);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
        }

        public void Refresh()
        {

            // Any failure during regeneration or re-matching is swallowed, which leaves _Faces as
            // it was.
            try
            {
                // Regeneration runs before the check, so the stored faces are tested against the
                // current state of the document.
                DocumentRefreshUtils.RegenerateDocument(oElement.Document);
                if (IsRefreshNeeded())
                    RefreshByReferences();
            }
            catch { }
        }
        /// <summary>
        /// Re-reads the faces through the static reader for the current mode. For each stored
        /// string it takes the first fresh face with an equal key. Example: References [a, b] and
        /// fresh pairs [(b, F2), (a, F1)] set _Faces[0] to F1 and _Faces[1] to F2. A string with no
        /// match leaves its slot unchanged.
        /// </summary>
        private void RefreshByReferences()
        {
            try
            {
                List<Tuple<string, Face>> references = new List<Tuple<string, Face>>();
                if (!USE_SINGLE_SOLID_WITH_MAX_VOLUME)
                    references = GetFacesReferenceAllFaces(oElement, V);
                else
                    references = GetFacesReferenceMaxSolid(oElement, V);

                for (int i = 0; i < References.Count; i++)
                {
                    var r = References[i];
                    // Each slot is tried on its own, so a failure on one does not stop the rest.
                    try
                    {
                        var refItem = references.Find(x => x.Item1 == r);
                        if (refItem is not null)
                            _Faces[i] = refItem.Item2;
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Probes only the first face. If reading its EdgeLoops succeeds, no refresh is done; an
        /// empty list or a throw means a refresh is needed. Later faces are not checked.
        /// </summary>
        private bool IsRefreshNeeded()
        {
            try
            {
                if (_Faces.Count > 0)
                {
                    _ = _Faces[0].EdgeLoops.Size;
                    return false;
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Unlike GetFacesAllSolids, this keeps zero-volume solids and HermiteFaces and skips
        /// lines. Faces without a Reference get an empty key. RefreshByReferences uses only the
        /// entries whose key equals a stored string.
        /// </summary>
        public static List<Tuple<string, Face>> GetFacesReferenceAllFaces(Element oElement, View V)
        {
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
                opt.DetailLevel = V.DetailLevel;
            else
                opt.View = V;
            var references = new List<Tuple<string, Face>>();
            var oGeometry = oElement.get_Geometry(opt);
            if (oGeometry is not null)
            {
                foreach (GeometryObject gObject in oGeometry)
                {

                    if (gObject is Solid)
                    {
                        var s = (Solid)gObject;
                        if (s.Faces is not null)
                        {
                            var iterFaces = s.Faces.ForwardIterator();
                            while (iterFaces.MoveNext())
                            {
                                if (iterFaces.Current is Face)
                                {
                                    var f = (Face)iterFaces.Current;
                                    if (f.Reference != null)
                                        references.Add(new Tuple<string, Face>(f.Reference.ConvertToStableRepresentation(oElement.Document), f));
                                    else
                                        references.Add(new Tuple<string, Face>("", f));
                                }
                            }
                        }

                    }
                    if (gObject is GeometryInstance)
                    {
                        var gInst = (GeometryInstance)gObject;
                        var oGeometryElement = gInst.GetSymbolGeometry();
                        if (oGeometryElement != null)
                        {
                            foreach (GeometryObject geometryObject in oGeometryElement)
                            {
                                if (geometryObject is Solid)
                                {
                                    var s = (Solid)geometryObject;
                                    if (s.Faces is not null)
                                    {
                                        var iterFaces = s.Faces.ForwardIterator();
                                        while (iterFaces.MoveNext())
                                        {
                                            if (iterFaces.Current is Face)
                                            {
                                                var f = (Face)iterFaces.Current;
                                                if (f.Reference != null)
                                                    references.Add(new Tuple<string, Face>(f.Reference.ConvertToStableRepresentation(oElement.Document), f));
                                                else
                                                    references.Add(new Tuple<string, Face>("", f));
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Picks the largest solid the same way GetMaxSolid does. It returns every Face of that
        /// solid paired with its reference string, with no HermiteFace filter.
        /// </summary>
        public static List<Tuple<string, Face>> GetFacesReferenceMaxSolid(Element oElement, View V)
        {
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
                opt.DetailLevel = V.DetailLevel;
            else
                opt.View = V;
            var references = new List<Tuple<string, Face>>();
            var solidsAndTransforms = new List<Tuple<Transform, Solid>>();
            SolidExtensionUtils.GetSolidsAndTransforms(oElement, ref solidsAndTransforms, true, opt, null);

            var item = solidsAndTransforms.OrderByDescending(x => x.Item2.Volume).FirstOrDefault();
            if (item is not null)
            {
                if (item.Item2 is not null)
                {
                    if (item.Item2.Faces is not null)
                    {
                        var iterFaces = item.Item2.Faces.ForwardIterator();
                        while (iterFaces.MoveNext())
                        {
                            if (iterFaces.Current is Face)
                            {
                                var f = (Face)iterFaces.Current;
                                if (f.Reference != null)
                                    references.Add(new Tuple<string, Face>(f.Reference.ConvertToStableRepresentation(oElement.Document), f));
                                else
                                    references.Add(new Tuple<string, Face>("", f));
                            }
                        }
                    }
                }
            }

            return references;
        }

    }
}
