/*
 * Builds a planar profile from Revit geometry: an outer contour loop, its split into left, right,
 * bottom and top curves, and inner loops (openings, round arcs, Hermite spline loops). The static
 * factories group parts by their most-parent part, or further by joined faces, into analyzers that
 * carry face infos, a plane and six position vectors. A caller then runs one of the Calculate
 * methods. Each one orders the input, builds the bounding planes BP and the corner points, and
 * lets FindLoops pick the outer loop through BP, classify its sides and collect the remaining
 * loops. Opening evaluation can rebuild the contour around intersecting openings and return new
 * analyzers, and ApplyTransform moves the stored geometry into another coordinate system. Most
 * steps catch every exception and return null, false or an empty result instead.
 */
using RalnoDor.ElementUtils.PartUtilities;
using RalnoDor.Geometry;
using RalnoDor.Geometry.DataClasses;
using RalnoDor.GeometryAnalyzer.DataClasses;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
   /// <summary>
   /// Holds mutable state that its methods share. FindLoops appends to _roundLoops and
   /// _hermiteSplineLoops as a side effect and never clears them. DefineBoundingCurvesForContour
   /// overwrites the four side lists. Only AddAnyInsideOpeningLoops empties the inner, round and
   /// spline loops, so running a calculation twice on one instance can leave round loops from the
   /// first run.
   /// </summary>
   public class ContourAnalyzerByVectors
    {
        #region Fields and props
        /// <summary>
        /// guid for tracing things between the projects
        /// </summary>
        public string GUID = Guid.NewGuid().ToString();

        /// <summary>
        /// simple corner points without calculation of extrusion ends and offsets and other stuff
        /// </summary>
        public BoundaryPointsByFrame CornerPoints { get; set; } = new BoundaryPointsByFrame();
        /// <summary>
        /// main contour loop by bounding planes
        /// </summary>
        private List<Curve> _contourLoop = new List<Curve>();
       
        /// <summary>
        /// contour and inner loop contours combined together
        /// </summary>
        private ProfileCurveModel _profile = new ProfileCurveModel();
       
        /// <summary>
        /// left side of contour curves
        /// </summary>
        private List<Curve> _leftSide = new List<Curve>();
        /// <summary>
        /// right side of contour curves
        /// </summary>
        private List<Curve> _rightSide = new List<Curve>();
        /// <summary>
        /// bottom profile to left side
        /// </summary>
        private List<Curve> _bottomSide = new List<Curve>();
        /// <summary>
        /// top profile to left side
        /// </summary>
        private List<Curve> _topSide = new List<Curve>();
        /// <summary>
        /// other loops (Inner loops surrounded by outer loops)
        /// </summary>
        private List<List<Curve>> _innerLoops = new List<List<Curve>>();

        /// <summary>
        /// Filled by FindLoops in two ways. Each unbound arc (a full circle) becomes its own
        /// one-curve loop. A two-arc loop goes here when either arc's angle equals π.
        /// </summary>
        private List<List<Curve>> _roundLoops = new List<List<Curve>>();
        /// <summary>
        /// Filled by FindLoops when the leftover open-ended curves, with at most one arc among
        /// them, form one closed loop made only of HermiteSpline curves.
        /// </summary>
        private List<List<Curve>> _hermiteSplineLoops = new List<List<Curve>>();

        /// <summary>
        /// Filled lazily by the InnerContourCurves getter from ProfileByV when this list is empty.
        /// The side properties use it to filter out curves that belong to inner contours.
        /// </summary>
        private List<List<Curve>> _innerContourCurves = new List<List<Curve>>();
        /// <summary>
        /// addtitional line which you could add to the profile by extrusion
        /// particulararly extrusion start and end position 
        /// used in creation of form from two familities where one family profile is bigger than another 
        /// and expanding is unnesessary for the sat creation because form neeeds to be of equal size at the start and end
        /// </summary>
        public List<Curve> AdditionalCurves { get; set; } = new List<Curve>();
        /// <summary>
        /// Set by EvaluateOpeningsToIncludeOrRemakeProfileToGoInsideByOpening on each new analyzer
        /// to the GUID of the analyzer it was split from. This happens only when opening processing
        /// yields more than one analyzer; otherwise it stays null.
        /// </summary>
        public string ParentGuid { get; set; }
        /// <summary>
        /// Its Normal becomes PV.Front and is passed to GetPartFrontFace. DefineGeneralBoundings
        /// takes the corner points where the bounding planes meet this plane.
        /// </summary>
        public Plane P { get; set; } // Plane of the curve loop

        /// <summary>
        /// Its Application.ShortCurveTolerance sets the division and duplicate tolerance.
        /// CalculateProfileFromPartsByCurves reads it outside any try block, so it must be set
        /// before that call.
        /// </summary>
        public Document Doc { get; set; }

        /// <summary>
        /// Right and Top drive face ordering, the start-point search in FindInnerLoops and the
        /// polygon axes of ClosedLoopsOfFace. The factories derive Left, Bottom and Back by
        /// negating Right, Top and Front.
        /// </summary>
        public PositionVectors PV { get; set; }

        /// <summary>
        /// we apply tranform to these analyzers to convert to parent project location, which you can get from linked family
        /// </summary>
        public Transform AppliedTransform { get; set; }

        /// <summary>
        /// gets a parent part of part parents
        /// </summary>
        public Part ParentPart
        {
            // Looks only at the first face info. Its element goes through an `as Part` cast, so a
            // non-Part element reaches GetPartsMostParentPart as null.
            get
            {
                // Analyzers built from a contour loop alone have no face infos, so for them this
                // is null.
                if (!CollectionUtils.IsNullOrEmptyIList(FaceInfos))
                {
                    return PartUtilities.GetPartsMostParentPart(FaceInfos[0].E as Part);
                }
                return null;
           
            }
        }

        /// <summary>
        /// face infos collections is the main source for contour loop calculation
        /// mostly it is the parts analyzed, where each part provides its front face information 
        /// and transform in case it comes from some other file
        /// </summary>
        public List<FaceInfo> FaceInfos
        {
            // Backed by _partsAndFaces, which has no initializer. The property is null until a
            // factory or caller sets it, and the Calculate-from-parts methods dereference it
            // directly.
            get { return _partsAndFaces; }
            set { _partsAndFaces = value; }
        }
        /// <summary>
        /// bounding planes for all faces
        /// </summary>
        public BoundingPlanes BP { get; set; }
        /// <summary>
        /// main contour loop by bounding planes
        /// </summary>
        public List<Curve> ContourLoop { get { return _contourLoop; } set { _contourLoop = value; } }

        /// <summary>
        /// all edges and contours of the profile except inner contours with shared edges
        /// </summary>
        public ProfileCurveModel Profile { get { _profile = new ProfileCurveModel(BottomSide, LeftSide, RightSide, TopSide); return _profile; } private set { _profile = value; } }
        /// <summary>
        /// profile by vectors
        /// </summary>
        private ProfileByVectors _profileByV;

        /// <summary>
        /// Lazy: the first read with an empty field runs CalculateProfileByVectors with its
        /// defaults (no document, no side-plane check, tolerance 0.0001). That method swallows
        /// exceptions, so the field can stay null, and every later read then tries the calculation
        /// again.
        /// </summary>
        public ProfileByVectors ProfileByV
        {
            get
            {
                if (_profileByV == null)
                {
                    CalculateProfileByVectors();
                }
              return  _profileByV;
            }
            set
            {
                // Assigning a value here skips the lazy calculation; assigning null makes the next
                // read recalculate from the current ContourLoop, P and PV.
                _profileByV = value;
            }
        }

            /// <summary>
            /// left side of contour curves
            /// </summary>
        public List<Curve> LeftSide
        {
            get { return _leftSide; }
            set { _leftSide = value; }
        }

        /// <summary>
        /// Drops every left-side curve that matches, in either direction, any curve of any inner
        /// contour loop. A new list is returned only when filtering happens; otherwise the caller
        /// gets the live _leftSide list itself. Reading InnerContourCurves here can trigger the
        /// ProfileByV calculation.
        /// </summary>
        public List<Curve> LeftSideWithoutInnerCotourLoops
        {
            get
            {
                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves) && !CollectionUtils.IsNullOrEmptyIList(_leftSide))
                {
                    return _leftSide.FindAll(c => !InnerContourCurves.Any(innerLoop => innerLoop.Any(inner => c.IsCurvesEqualAnyDirection(inner))));
                }
                return _leftSide;
            }
        }

        /// <summary>
        /// right side of contour curves
        /// </summary>
        public List<Curve> RightSide
        {
            get { return _rightSide; }
            set { _rightSide = value; }
        }


        /// <summary>
        /// Same filtering as LeftSideWithoutInnerCotourLoops, applied to the right-side curves,
        /// including returning the live list when there is nothing to filter.
        /// </summary>
        public List<Curve> RightSideWithoutInnerCotourLoops
        {
            get
            {
                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves) && !CollectionUtils.IsNullOrEmptyIList(_rightSide))
                {
                    return _rightSide.FindAll(c => !InnerContourCurves.Any(innerLoop => innerLoop.Any(inner => c.IsCurvesEqualAnyDirection(inner))));
                }
                return _rightSide;
            }
        }

        /// <summary>
        /// bottom profile to left side
        /// </summary>
        public List<Curve> BottomSide
        {
            get { return _bottomSide; }
            set { _bottomSide = value; }
        }

        /// <summary>
        /// Same filtering as the left side, applied to the bottom curves.
        /// </summary>
        public List<Curve> BottomSideWithoutInnerCotourLoops
        {
            get
            {
                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves) && !CollectionUtils.IsNullOrEmptyIList(_bottomSide))
                {
                    return _bottomSide.FindAll(c => !InnerContourCurves.Any(innerLoop => innerLoop.Any(inner => c.IsCurvesEqualAnyDirection(inner))));
                }
                return _bottomSide;
            }
        }
        /// <summary>
        /// top profile to left side
        /// </summary>
        public List<Curve> TopSide
        {
            get { return _topSide; }
            set { _topSide = value; }
        }

        /// <summary>
        /// Same filtering as the left side, applied to the top curves.
        /// </summary>
        public List<Curve> TopSideWithoutInnerCotourLoops
        {
            get
            {
                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves) && !CollectionUtils.IsNullOrEmptyIList(_topSide))
                {
                    return _topSide.FindAll(c => !InnerContourCurves.Any(innerLoop => innerLoop.Any(inner => c.IsCurvesEqualAnyDirection(inner))));
                }
                return _topSide;
            }
        }

        /// <summary>
        /// other loops (Inner loops surrounded by outer loops)
        /// </summary>
        public List<List<Curve>> InnerLoops
        {
            get { return _innerLoops; }
            set { _innerLoops = value; }
        }

        public List<List<Curve>> RoundLoops
        {
            get { return _roundLoops; }
            set { _roundLoops = value; }
        }

        public List<List<Curve>> HermiteSplineLoops
        {
            get { return _hermiteSplineLoops; }
            set { _hermiteSplineLoops = value; }
        }

        /// <summary>
        /// Either the list assigned through the setter or, when that is empty, the inner contour
        /// curves computed by ProfileByV.
        /// </summary>
        public List<List<Curve>> InnerContourCurves
        {
            get
            {
                //if its not inited we can find curves from profile by vectors
                if(CollectionUtils.IsNullOrEmptyIList(_innerContourCurves))
                if (!CollectionUtils.IsNullOrEmptyIList(ProfileByV?.InnerContourCurves))
                {
                    // The two unbraced ifs nest, so the copy happens only when the own list is
                    // empty and ProfileByV has loops. After the copy, this analyzer and ProfileByV
                    // share the same list instance. Reading ProfileByV can itself run the full
                    // vector calculation.
                    _innerContourCurves = ProfileByV.InnerContourCurves;
                }
                return _innerContourCurves;
            }
            set { _innerContourCurves = value; }
        }

        /// <summary>
        /// Concatenates inner, round and Hermite spline loops in that order. The guard checks only
        /// inner and round loops, so an analyzer whose only loops are Hermite spline loops gets
        /// null here. The list is rebuilt on every read, but the loop lists inside it are the
        /// stored instances.
        /// </summary>
        public List<List<Curve>> AllInnerLoops
        {
            get
            {
                if (!CollectionUtils.IsNullOrEmptyIList(_innerLoops) || !CollectionUtils.IsNullOrEmptyIList(_roundLoops))
                {
                    List<List<Curve>> innerLoops = new List<List<Curve>>();
                    if (!CollectionUtils.IsNullOrEmptyIList(_innerLoops))
                    {
                        innerLoops.AddRange(_innerLoops);
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(_roundLoops))
                    {
                        innerLoops.AddRange(_roundLoops);
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(_hermiteSplineLoops))
                    {
                        innerLoops.AddRange(_hermiteSplineLoops);
                    }
                    return innerLoops;
                }
                return null;
            }
        }
        /// <summary>
        /// Flattens the side curves first, then the inner contour, Hermite spline, inner and round
        /// loop curves. Null entries are removed, but duplicates are not, so a curve that sits both
        /// on a side and in an inner contour loop appears twice.
        /// </summary>
        public List<Curve> AllProfileCurves
        {
            get
            {
                List<Curve> allCurves = new List<Curve>();
                if (!CollectionUtils.IsNullOrEmptyIList(LeftSide))
                {
                    allCurves.AddRange(LeftSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(RightSide))
                {
                    allCurves.AddRange(RightSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(BottomSide))
                {
                    allCurves.AddRange(BottomSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(TopSide))
                {
                    allCurves.AddRange(TopSide);
                }

                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves))
                {
                    InnerContourCurves.ForEach(l => { allCurves.AddRange(l); });
                }

                if (!CollectionUtils.IsNullOrEmptyIList(HermiteSplineLoops))
                {
                    HermiteSplineLoops.ForEach(l => { allCurves.AddRange(l); });
                }
                if (!CollectionUtils.IsNullOrEmptyIList(InnerLoops))
                {
                    InnerLoops.ForEach(l => { allCurves.AddRange(l); });
                }
                if (!CollectionUtils.IsNullOrEmptyIList(RoundLoops))
                {
                    RoundLoops.ForEach(l => { allCurves.AddRange(l); });
                }
                allCurves.RemoveAll(x => x == null);
                return allCurves;
            }
        }

        /// <summary>
        /// Like AllProfileCurves, but limited to the four sides plus inner contour curves; opening,
        /// round and spline loops are left out.
        /// </summary>
        public List<Curve> AllProfileContourCurves
        {
            get
            {
                List<Curve> allCurves = new List<Curve>();
                if (!CollectionUtils.IsNullOrEmptyIList(LeftSide))
                {
                    allCurves.AddRange(LeftSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(RightSide))
                {
                    allCurves.AddRange(RightSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(BottomSide))
                {
                    allCurves.AddRange(BottomSide);
                }
                if (!CollectionUtils.IsNullOrEmptyIList(TopSide))
                {
                    allCurves.AddRange(TopSide);
                }

                if (!CollectionUtils.IsNullOrEmptyIList(InnerContourCurves))
                {
                    InnerContourCurves.ForEach(l => { allCurves.AddRange(l); });
                }
                allCurves.RemoveAll(x => x == null);
                return allCurves;
            }
        }

        /// <summary>
        /// loops of curves combined with areas
        /// used for analyzing
        /// </summary>
        public List<Tuple<SimpleProfileModel, AcPolygon>> ClosedLoopsOfFace
        {
            get
            {
                // Cached after the first successful build, so later changes made by
                // AddAnyInsideOpeningLoops or ApplyTransform do not show here. When no loops exist
                // the field stays null and every read checks again.
                if (_closedLoopsOfFace == null)
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(_innerLoops) || !CollectionUtils.IsNullOrEmptyIList(_roundLoops) || !CollectionUtils.IsNullOrEmptyIList(_hermiteSplineLoops))
                    {
                        _closedLoopsOfFace = new List<Tuple<SimpleProfileModel, AcPolygon>>();
                        if (!CollectionUtils.IsNullOrEmptyIList(_innerLoops))
                        {
                            _innerLoops.ForEach(x =>
                            {
                                // Each loop is paired with a SimpleProfileModel and an AcPolygon
                                // measured along PV.Right and PV.Top, so PV must be set before the
                                // first read.
                                _closedLoopsOfFace.Add(new Tuple<SimpleProfileModel, AcPolygon>(new SimpleProfileModel(x), new AcPolygon(x, PV.Right, PV.Top)));
                            });
                        }

                        if (!CollectionUtils.IsNullOrEmptyIList(_roundLoops))
                        {
                            _roundLoops.ForEach(x =>
                            {
                                _closedLoopsOfFace.Add(new Tuple<SimpleProfileModel, AcPolygon>(new SimpleProfileModel(x), new AcPolygon(x, PV.Right, PV.Top)));
                            });
                        }

                        if (!CollectionUtils.IsNullOrEmptyIList(_hermiteSplineLoops))
                        {
                            _hermiteSplineLoops.ForEach(x =>
                            {
                                _closedLoopsOfFace.Add(new Tuple<SimpleProfileModel, AcPolygon>(new SimpleProfileModel(x), new AcPolygon(x, PV.Right, PV.Top)));
                            });
                        }
                    }
                }
                return _closedLoopsOfFace;
            }
        }

        /// <summary>
        /// Computed lazily from ContourLoop and PV and then kept even if ContourLoop changes.
        /// Setting it to null forces a recomputation on the next read.
        /// </summary>
        public Line LeftToRightLine
        {
            get
            {
                if (_leftToRightLine == null)
                {
                    _leftToRightLine = ProfileCurveUtils.CalculateLeftToRightLineByFaceOriginAndCurves(ContourLoop, PV);
                }
                return _leftToRightLine;
            }
            set
            {
                _leftToRightLine = value;
            }
        }
        private List<FaceInfo> _partsAndFaces;
        /// <summary>
        /// Null until ClosedLoopsOfFace finds at least one loop.
        /// </summary>
        private List<Tuple<SimpleProfileModel, AcPolygon>> _closedLoopsOfFace;

        private Line _leftToRightLine;
        #endregion


        #region Static 


        #region Contour Analyzer by Vectors Methods

        /// <summary>
        /// Collects each part's faces and chooses its front face relative to plane.Normal. The
        /// resulting face infos are grouped by the UniqueId of the part's most-parent part, giving
        /// one analyzer per group. For example, parts A1 and A2 split from parent A and part B1
        /// from parent B yield two analyzers, holding two face infos and one face info
        /// respectively. The analyzers only carry inputs; a Calculate method must be run on each
        /// one afterwards. The result is never null but can be empty.
        /// </summary>
        public static List<ContourAnalyzerByVectors> CreateContourAnalyzer(Document doc, Plane plane, XYZ leftToRight, XYZ bottomToTop, List<Part> parts, bool extractInvisibleFaces = false)
        {
            List<ContourAnalyzerByVectors> contourAnalyzers = new List<ContourAnalyzerByVectors>();
            try
            {
                //fill FaceInfos


                Dictionary<string, List<FaceInfo>> partsAndFaces = new Dictionary<string, List<FaceInfo>>();

                // An exception from any part stops the loop, and only the groups gathered up to
                // that point are kept.
                try
                {
                    foreach (Part part in parts)
                    {
                        //fix the part parent oto obtain clean face
                        Part part1 = PartUtilities.GetPartsMostParentPart(part);

                        // Parts whose most-parent lookup returns null are skipped entirely.
                        if (part1 != null)
                        {
                            Transform tin;
                            // Faces are read from the part itself, while grouping uses its
                            // most-parent part. The out transform tin is stored in the face info
                            // and used to pick the front face.
                            var result = FaceUtils.GetFacesAll(part, out tin);// output (tin) transfomed geometry of the family harness part

                            // you should obtain invisible faces if visible faces not gathered
                            // getting invisible faces should not be used for regular parts only for exterior ribs and roof insulations

                            if (CollectionUtils.IsNullOrEmptyIList(result) && extractInvisibleFaces)
                            {
                                // The second call, with both extra flags true, is made only when
                                // the first call returned nothing and the caller allowed invisible
                                // faces.
                                result = FaceUtils.GetFacesAll(part, out tin, true, true);
                            }

                            if (!CollectionUtils.IsNullOrEmptyIList(result))
                            {

                                // DefineBoundingPlanesForFaces later reads the edges of this face
                                // (stored in F) to build the bounding planes.
                                var face = PartUtilities.GetPartFrontFace(result, tin, plane.Normal);

                                FaceInfo faceInfo = new FaceInfo()
                                {
                                    E = part,
                                    T = tin,
                                    N = plane.Normal,
                                    F = face
                                };

                                // The first part seen for a parent creates that parent's group;
                                // later parts of the same parent are appended in input order.
                                if (!partsAndFaces.ContainsKey(part1.UniqueId))
                                {
                                    partsAndFaces.Add(part1.UniqueId, new List<FaceInfo>());
                                }

                                partsAndFaces[part1.UniqueId].Add(faceInfo);
                            }

                        }

                    }
                }
                catch
                { }

                // The dictionary is created above and never reassigned, so this test always
                // passes.
                if (partsAndFaces != null)
                {
                    foreach (var keyValuePair in partsAndFaces)
                    {
                        // Every analyzer gets a copy of its group's list but shares the same
                        // plane. The direction vectors are used as given, with no normalization or
                        // orthogonality check here.
                        var contourAnalyzer = new ContourAnalyzerByVectors()
                        {
                            Doc = doc,
                            FaceInfos = keyValuePair.Value.ToList(),

                            P = plane,
                            PV = new PositionVectors()
                            {
                                Left = leftToRight.Negate(),
                                Right = leftToRight,
                                Bottom = bottomToTop.Negate(),
                                Top = bottomToTop,
                                Back = plane.Normal.Negate(),
                                Front = plane.Normal
                            }

                        };

                        contourAnalyzers.Add(contourAnalyzer);

                    }
                }
            }
            catch
            { }

            // Returns an empty list if the outer try fails before anything is added.
            return contourAnalyzers;
        }

        /// <summary>
        /// Builds an analyzer from ready contour curves and no face infos.
        /// DefineBoundingPlanesForFaces then falls back to the contour's points. Opening analysis
        /// uses this overload, followed by DefineGeneralBoundings and CalculateProfileFromCurves.
        /// Returns null if construction throws, for example when reading p.Normal on a null plane.
        /// </summary>
        public static ContourAnalyzerByVectors CreateContourAnalyzer(Document doc, Plane p, List<Curve> contourLoop, XYZ leftToRight, XYZ bottomToTop)
        {
            ContourAnalyzerByVectors analyzer = null;
            try
            {
                analyzer = new ContourAnalyzerByVectors()
                {
                    Doc = doc,
                    P = p,
                    ContourLoop = contourLoop,
                    PV = new PositionVectors()
                    {
                        Left = leftToRight.Negate(),
                        Right = leftToRight,
                        Bottom = bottomToTop.Negate(),
                        Top = bottomToTop,
                        Back = p.Normal.Negate(),
                        Front = p.Normal
                    }
                };

            }
            catch
            { }
            return analyzer;
        }

        /// <summary>
        /// Wraps one face info in a single-item list; otherwise the same as the contour overload,
        /// including the null result on an exception.
        /// </summary>
        public static ContourAnalyzerByVectors CreateContourAnalyzer(Document doc, Plane p, FaceInfo faceInfo, XYZ leftToRight, XYZ bottomToTop)
        {
            ContourAnalyzerByVectors analyzer = null;
            try
            {
                analyzer = new ContourAnalyzerByVectors()
                {
                    Doc = doc,
                    P = p,
                    FaceInfos = new List<FaceInfo>() { faceInfo },
                    PV = new PositionVectors()
                    {
                        Left = leftToRight.Negate(),
                        Right = leftToRight,
                        Bottom = bottomToTop.Negate(),
                        Top = bottomToTop,
                        Back = p.Normal.Negate(),
                        Front = p.Normal
                    }
                };

            }
            catch
            { }
            return analyzer;
        }

        /// <summary>
        /// Gathers faces exactly like CreateContourAnalyzer, then splits each parent group with
        /// FaceInfo.GroupByJoinedFaces and creates one analyzer per returned group. A parent whose
        /// parts form two unconnected clusters can therefore yield two analyzers instead of one.
        /// </summary>
        public static List<ContourAnalyzerByVectors> CreateContourAnalyzerByConnectedFaces(Document doc, Plane plane, XYZ leftToRight, XYZ bottomToTop, List<Part> parts, bool extractInvisibleFaces = false)
        {
            List<ContourAnalyzerByVectors> contourAnalyzers = new List<ContourAnalyzerByVectors>();
            try
            {
                //fill FaceInfos


                Dictionary<string, List<FaceInfo>> partsAndFaces = new Dictionary<string, List<FaceInfo>>();

                try
                {
                    foreach (Part part in parts)
                    {
                        //fix the part parent oto obtain clean face
                        Part part1 = PartUtilities.GetPartsMostParentPart(part);

                        if (part1 != null)
                        {
                            Transform tin;
                            var result = FaceUtils.GetFacesAll(part, out tin);// output (tin) transfomed geometry of the family harness part

                            // you should obtain invisible faces if visible faces not gathered
                            // getting invisible faces should not be used for regular parts only for exterior ribs and roof insulations
                            if (CollectionUtils.IsNullOrEmptyIList(result) && extractInvisibleFaces)
                            {
                                result = FaceUtils.GetFacesAll(part, out tin, true, true);
                            }

                            if (!CollectionUtils.IsNullOrEmptyIList(result))
                            {

                                var face = PartUtilities.GetPartFrontFace(result, tin, plane.Normal);

                                FaceInfo faceInfo = new FaceInfo()
                                {
                                    E = part,
                                    T = tin,
                                    N = plane.Normal,
                                    F = face
                                };

                                if (!partsAndFaces.ContainsKey(part1.UniqueId))
                                {
                                    partsAndFaces.Add(part1.UniqueId, new List<FaceInfo>());
                                }

                                partsAndFaces[part1.UniqueId].Add(faceInfo);
                            }

                        }

                    }
                }
                catch
                { }

                if (partsAndFaces != null)
                {
                    foreach (var keyValuePair in partsAndFaces)
                    {
                        // Each inner list returned here becomes the FaceInfos of one analyzer as
                        // is, without a further copy.
                        var joinedFaceInfos = FaceInfo.GroupByJoinedFaces(keyValuePair.Value.ToList());
                        foreach (var jfi in joinedFaceInfos)
                        {
                            var contourAnalyzer = new ContourAnalyzerByVectors()
                            {
                                Doc = doc,
                                FaceInfos = jfi,

                                P = plane,
                                PV = new PositionVectors()
                                {
                                    Left = leftToRight.Negate(),
                                    Right = leftToRight,
                                    Bottom = bottomToTop.Negate(),
                                    Top = bottomToTop,
                                    Back = plane.Normal.Negate(),
                                    Front = plane.Normal
                                }

                            };

                            contourAnalyzers.Add(contourAnalyzer);
                        }
                     
                    }
                }
            }
            catch
            { }

            return contourAnalyzers;
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Works from every edge of every face rather than filtering shared edges. All edges are
        /// split at their mutual intersections with the document's short-curve tolerance and passed
        /// through RemoveCurvesWithDuplicates at the same tolerance. FindLoops then runs with
        /// collinear joining. Returns true only when ContourLoop is non-null and closed within that
        /// tolerance.
        /// </summary>
        public bool CalculateProfileFromPartsByCurves()
        {
            // Faces are reordered along PV.Right by their centers measured from the origin, and
            // the reordered list replaces FaceInfos before joined faces are collected.
            FaceInfos = FaceInfo.OrderFacesByDirectionByFaceCenter(FaceInfos, XYZ.Zero, PV.Right);
            JoinedFacesInfo.CollectJoinedFacesByFullSideOrPartial(FaceInfos);
            // Must run before FindLoops, which calls BP.FindOuterCurveByPriority. With BP null
            // that call throws inside FindLoops' try and no loops are returned.
            DefineGeneralBoundings();

            List<Curve> allCurves = new List<Curve>();
            FaceInfos.ToList().ForEach(f => {
                f.EdgesAll.ForEach(e =>
                {
                    allCurves.Add(e.AsCurve());
                });
            });
            var orderedCurvesByDivision = CurveArrayUtils.DivideCurvesByIntersections(allCurves, Doc.Application.ShortCurveTolerance, null);

            double tolerance = Doc.Application.ShortCurveTolerance;
            List<Curve> initialCurves = orderedCurvesByDivision.RemoveCurvesWithDuplicates(tolerance);
            List<Curve> notDefinedCurves = new List<Curve>();

            var arrayList = FindLoops(initialCurves, ref notDefinedCurves, true, tolerance);
            if (!CollectionUtils.IsNullOrEmptyIList(arrayList))
            {
                // When FindLoops returns nothing, ContourLoop and InnerLoops keep their previous
                // values, so the closure check below then tests the earlier contour.
                ContourLoop = arrayList[0];
                // The first loop is the outer contour and the rest are inner loops. With one loop,
                // GetRange(1, 0) yields an empty list; with three loops, items 1 and 2 become
                // inner loops.
                InnerLoops = arrayList.GetRange(1, arrayList.Count - 1);
            }
            return ContourLoop!=null && ContourLoop.CheckIfLoopIsClosed(null, tolerance);

        }

        /// <summary>
        /// byFullConnectedSides selects CollectJoinedFaces or the full-or-partial variant. Edges
        /// that are shared or overlapping between faces are then removed by FilterOutJoinedEdges.
        /// The remaining edges become curves, and FindLoops runs with its defaults (collinear
        /// joining and tolerance 0.0001). The closure check also uses its default arguments.
        /// </summary>
        public bool CalculateProfileFromParts(bool byFullConnectedSides = true)
        {
            FaceInfos = FaceInfo.OrderFacesByDirectionByFaceCenter(FaceInfos, XYZ.Zero, PV.Right);
            if (byFullConnectedSides)
            {
                JoinedFacesInfo.CollectJoinedFaces(FaceInfos);

            }
            else
            {
                JoinedFacesInfo.CollectJoinedFacesByFullSideOrPartial(FaceInfos);

            }
            DefineGeneralBoundings();

            // Depends on the JoinedFaces filled by the collection step above, because edges
            // matching a recorded joint edge are dropped.
            List<Edge> allUnderlyingEdges = FilterOutJoinedEdges();
            var initialCurves = allUnderlyingEdges.GetEdgesAsCurves();
            List<Curve> notDefinedCurves = new List<Curve>();

            var arrayList = FindLoops(initialCurves, ref notDefinedCurves);
            if (!CollectionUtils.IsNullOrEmptyIList(arrayList))
            {
                ContourLoop = arrayList[0];
                InnerLoops = arrayList.GetRange(1, arrayList.Count - 1);
            }
            bool isLoopClosed = ContourLoop!= null && ContourLoop.CheckIfLoopIsClosed();
            return isLoopClosed;

        }

        /// <summary>
        /// defines bounding planes and points that construct the base contour
        /// </summary>
        public void DefineGeneralBoundings()
        {
            // BP is replaced on every call and becomes null if no points are found or bounding
            // fails. In that case CornerPoints keeps its earlier values.
            BP = DefineBoundingPlanesForFaces();

            if (BP != null && BP.NotEmpty)
            {
                var points = BP.GetCornerPointsOfPlanesIntersectingPlane(P);
                if (!CollectionUtils.IsNullOrEmptyIList(points))
                {
                    // Indexes 0 to 3 are read without a count check, so the corner-point list must
                    // hold at least four points. They are assigned as bottom-left, top-left,
                    // top-right and bottom-right in that order.
                    CornerPoints.BLP = points[0];
                    CornerPoints.TLP = points[1];
                    CornerPoints.TRP = points[2];
                    CornerPoints.BRP = points[3];
                }
            }

        }

        /// <summary>
        /// defines bouding planes of contour area 
        /// </summary>
        /// <returns></returns>
        private BoundingPlanes DefineBoundingPlanesForFaces()
        {
            // Uses the points of the front-face edges of all face infos. When there are no face
            // infos, it falls back to the points of _contourLoop, as for analyzers built from
            // curves. The points are made distinct and then fitted with planes along
            // PV.FrameVectorsBase. Returns null when there are no points or any step throws.
            BoundingPlanes bpFinal = null;
            try
            {

                List<XYZ> upperPoints = null;
                if (!CollectionUtils.IsNullOrEmptyIList(FaceInfos))
                {
                    upperPoints = FaceInfos.Select(x => x.F).ToList().GetEdges().GetPoints();


                }
                else if (!CollectionUtils.IsNullOrEmptyIList(_contourLoop)) //if there were no faces but there were contour loops for combined profiles
                {
                    upperPoints = _contourLoop.GetPointsOfCurves(true, true, false, false);
                }

                if(!CollectionUtils.IsNullOrEmptyIList(upperPoints))
                {
                    upperPoints = PointUtils.GetDistinctPoints(upperPoints);
                    bpFinal = BoundingPlanes.Create(upperPoints, PV.FrameVectorsBase);
                }

            }
            catch
            { }
            return bpFinal;
        }

        /// <summary>
        /// remove all the edges of parts that shared common edges between them;
        /// </summary>
        /// <returns></returns>
        private List<Edge> FilterOutJoinedEdges()
        {
            // Walks the edges face by face. An edge is skipped when it equals a curve already
            // recorded as removed. With more than one face, it is also skipped when it matches any
            // face's joint edge in either direction. A remaining edge that lies on an edge of
            // another face, within 1e-3, is recorded together with those edges as removed.
            // Otherwise it is kept. For example, faces F1 and F2 share edge e with no joint
            // recorded: at F1's e, F2's copy is found and both are recorded, so F2's copy is
            // skipped later if IsCurvesEqual matches it.
            List<Edge> unjoinedEdges = new List<Edge>();
            List<Curve> underlyingEdgesRemoved = new List<Curve>();


            for (int i = 0; i < FaceInfos.Count; i++)
            {
                for (int j = 0; j < FaceInfos[i].EdgesAll.Count; j++)
                {
                    var edge = FaceInfos[i].EdgesAll[j];
                    if (underlyingEdgesRemoved.Any(x => x.IsCurvesEqual(edge.AsCurve())))
                    {
                        continue;
                    }
                    // With a single face the joint test is skipped, so its edges go straight to
                    // the overlap check, which finds no other faces and keeps them all.
                    if (FaceInfos.Count <= 1 || !FaceInfos.Any(paf => paf.JoinedFaces.Any(jf => jf.JointEdge.AsCurve().IsCurvesEqualAnyDirection(edge.AsCurve()))))
                    {
                        List<Curve> similarEdges = new List<Curve>();
                        for (int k = 0; k < FaceInfos.Count; k++)
                        {
                            if (k != i)
                            {
                                for (int g = 0; g < FaceInfos[k].EdgesAll.Count; g++)
                                {
                                    var similarEdge = FaceInfos[k].EdgesAll[g];
                                    if (!underlyingEdgesRemoved.Any(x => x.IsCurvesEqual(edge.AsCurve())))
                                    {

                                        // Uses a fixed 1e-3 tolerance, independent of the
                                        // tolerance passed to FindLoops.
                                        if (edge.AsCurve().IsOnCurve(similarEdge.AsCurve(), 1e-3))
                                        {
                                            similarEdges.Add(similarEdge.AsCurve());
                                        }
                                    }
                                }
                            }
                        }

                        if (!CollectionUtils.IsNullOrEmptyIList(similarEdges))
                        {
                            underlyingEdgesRemoved.Add(edge.AsCurve());
                            underlyingEdgesRemoved.AddRange(similarEdges);
                        }
                        else
                        {
                            unjoinedEdges.Add(edge);
                        }
                    }
                }
            }



            return unjoinedEdges;
        }

        /// <summary>
        /// method  to get from not connected lines to curve loops
        /// </summary>
        /// <param name="allNotConnectedCurves"></param>
        /// <param name="notDefinedEdges"></param>
        /// <returns></returns>
        private List<List<Curve>> FindLoops(List<Curve> allNotConnectedCurves, ref List<Curve> notDefinedEdges, bool joinCollinearCurves = true, double tolerance = 0.0001)
        {
            List<List<Curve>> loops = new List<List<Curve>>();
            try
            {
                if (joinCollinearCurves)
                {
                    // Collinear neighbours are merged first, so the end-connection counts below
                    // see the merged curves.
                    allNotConnectedCurves = CurveArrayUtils.ConnectecConnectedParallelCurves(allNotConnectedCurves);
                }
                // A curve counts as not defined when it is an unbound arc (a full circle) or when
                // zero or one curves connect at its ends. In a closed rectangle every side touches
                // two neighbours and stays; a segment attached to only one other curve is set
                // aside.
                List<Curve> notDefinedDirectEdges = allNotConnectedCurves.FindAll(x =>
                   (x is Arc && !x.IsBound) || CollectionUtils.IsNullOrEmptyIList(CurveUtils.GetConnectedCurvesOnEndsOfCurve(allNotConnectedCurves, x, tolerance)) || CurveUtils.GetConnectedCurvesOnEndsOfCurve(allNotConnectedCurves, x, tolerance).Count == 1);

                if (notDefinedDirectEdges.Count() > 0)
                {
                    // The working list is filtered with the same predicate, and the caller's
                    // notDefinedEdges is replaced by a new list, discarding anything it held
                    // before.
                    allNotConnectedCurves.RemoveAll(x =>
                      (x is Arc && !x.IsBound) || CollectionUtils.IsNullOrEmptyIList(CurveUtils.GetConnectedCurvesOnEndsOfCurve(allNotConnectedCurves, x, tolerance)) || CurveUtils.GetConnectedCurvesOnEndsOfCurve(allNotConnectedCurves, x, tolerance).Count == 1);
                    notDefinedEdges = notDefinedDirectEdges.ToList();

                }

                // BP chooses which curve starts the outer loop; when it finds none, no loops are
                // built and an empty list is returned.
                var outerLinesOfLoops = BP.FindOuterCurveByPriority(allNotConnectedCurves);

                if (outerLinesOfLoops != null)
                {
                    // The contour is grown from the chosen outer curve through the remaining
                    // connected curves.
                    var contourLoop = CurvesAnalyzer.FindContourLoop(outerLinesOfLoops, allNotConnectedCurves, tolerance);
                    List<List<Curve>> innerLoops = null;
                    if (!CollectionUtils.IsNullOrEmptyIList(contourLoop))
                    {

                        contourLoop.ForEach(x =>
                        {
                            // Contour curves are removed from the working list so that later
                            // inner-loop searches cannot reuse them.
                            allNotConnectedCurves.RemoveAll(c => c.IsCurvesEqual(x, tolerance));
                        });
                        if (joinCollinearCurves)
                        {
                            contourLoop = CurveArrayUtils.ConnectecConnectedParallelCurves(contourLoop);
                        }
                        //remove uneccesary sideline curves
                        List<Curve> fullyProfileCurves = contourLoop.FindAll(x => !BP.LiesOnAnyPlane(x, tolerance));

                        //do it only if the number of profile curves is more than 2 and there are curves which are not lying on contour bounding planes
                        if (fullyProfileCurves.Count > 2 && fullyProfileCurves.Any(c => !BP.LiesCompletely(c, tolerance)))
                        {
                            // Only runs when more than two contour curves lie off every bounding
                            // plane and at least one of them does not lie completely on BP. Those
                            // curves are grouped into loops, and the curves of each loop are taken
                            // out of the contour.
                            innerLoops = new List<List<Curve>>();
                            // This call passes no tolerance, so FindInnerLoops uses its default
                            // 0.0001 rather than this method's tolerance.
                            FindInnerLoops(fullyProfileCurves, ref innerLoops, joinCollinearCurves);
                            if (!CollectionUtils.IsNullOrEmptyIList(innerLoops))
                            {
                                if (innerLoops.Any(x => !CollectionUtils.IsNullOrEmptyIList(x)))
                                {
                                    innerLoops.ForEach(x =>
                                    {
                                        // Removal here compares with CurveUtils.Tolerance rather
                                        // than the tolerance parameter.
                                        contourLoop.RemoveAll(c => x.Any(inner => c.IsCurvesEqual(inner, CurveUtils.Tolerance)));
                                    });
                                }

                            }
                        }

                        //remove uneccesary sideline curves
                        DefineBoundingCurvesForContour(contourLoop, tolerance);

                        // The contour goes in first, so the Calculate methods can rely on index 0
                        // being the outer loop.
                        loops.Add(contourLoop);
                        if (!CollectionUtils.IsNullOrEmptyIList(innerLoops))
                        {
                            loops.AddRange(innerLoops);
                        }



                        if (!CollectionUtils.IsNullOrEmptyIList(allNotConnectedCurves))
                        {
                            // Curves that connect at both ends but were not used by the contour
                            // become further loops appended after the inner loops.
                            FindInnerLoops(allNotConnectedCurves, ref loops, joinCollinearCurves, tolerance);


                        }
                        if (!CollectionUtils.IsNullOrEmptyIList(notDefinedEdges))
                        {
                            // Each full-circle arc becomes its own one-curve round loop and is
                            // removed from the not-defined list.
                            List<Curve> notDefinedRoundLines = notDefinedEdges.FindAll(x => x is Arc && !x.IsBound);
                            if (!CollectionUtils.IsEmptyIList(notDefinedRoundLines))
                            {
                                foreach (var c in notDefinedRoundLines)
                                {
                                    notDefinedEdges.Remove(c);
                                    _roundLoops.Add(new List<Curve>() { c });
                                }
                            }
                            if (!CollectionUtils.IsNullOrEmptyIList(notDefinedEdges))
                            {
                                // With more than one arc left, the dangling curves are grouped
                                // into loops, and only two-curve loops made entirely of arcs are
                                // kept. If either arc's angle equals π, the pair goes to the round
                                // loops. Otherwise it is appended as an inner loop; for example,
                                // arcs of 2π/3 and 4π/3 become an inner loop.
                                if (notDefinedEdges.FindAll(x => x is Arc).Count>1)
                                {

                                    List<List<Curve>> notDefinedEdgesIngoredLoops = new List<List<Curve>>();
                                    FindInnerLoops(notDefinedEdges, ref notDefinedEdgesIngoredLoops, joinCollinearCurves, tolerance);
                                    if (CollectionUtils.IsNullOrEmptyIList(notDefinedEdgesIngoredLoops))
                                    {
                                        // Returns early, keeping the loops already built, when the
                                        // dangling arcs form no loop.
                                        return loops;
                                    }
                                    foreach (var loop in notDefinedEdgesIngoredLoops)
                                    {
                                        if (loop.Count == 2)
                                        {
                                            if (loop.All(x => x is Arc))
                                            {
                                                //hemisphere arcs are designed to be the inner loops
                                                if (!(loop[0] as Arc).GetArcAngle().IsDoublesEqual(Math.PI) && !(loop[1] as Arc).GetArcAngle().IsDoublesEqual(Math.PI))
                                                {
                                                    loops.Add(loop);
                                                }
                                                else
                                                {
                                                    _roundLoops.Add(loop);
                                                }

                                            }
                                        }
                                    };
                                }
                                else if(notDefinedEdges.Count() > 1 && notDefinedEdges.CheckIfLoopIsClosed(null, tolerance))
                                {
                                    if (notDefinedEdges.All(x=> x is HermiteSpline))
                                    {
                                       // The whole not-defined list becomes one spline loop. This
                                       // is the same list instance the caller's ref variable
                                       // holds.
                                       _hermiteSplineLoops.Add(notDefinedEdges);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch
            { }
            // Empty when BP found no outer curve or an exception occurred before the contour was
            // added.
            return loops;
        }


        /// <summary>
        /// First resets the inner loops to the openings that lie inside the contour. Openings that
        /// already equal an inner loop are then dropped, and the rest are tested against the
        /// contour. If they cut it and the rebuild succeeds, the new analyzers are returned;
        /// otherwise the result is a list holding only this analyzer. New analyzers are tagged with
        /// this GUID when there is more than one of them.
        /// </summary>
        public List<ContourAnalyzerByVectors> EvaluateOpeningsToIncludeOrRemakeProfileToGoInsideByOpening(Document doc, List<HostOpening> openings)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(openings))
            {

                // The cast builds a new list, so the RemoveAll below does not change the caller's
                // list.
                List<HostOpening> hostOpenings = openings.Select(x => (HostOpening)x).ToList();

                AddAnyInsideOpeningLoops(hostOpenings);


                if (!CollectionUtils.IsNullOrEmptyIList(InnerLoops))
                {
                    // An opening whose profile equals an inner loop found just above is already
                    // handled and needs no contour rebuild.
                    hostOpenings.RemoveAll(ho => InnerLoops.Any(il => CurveArrayUtils.AreEqual(ho.ProfileCurves, il)));
                }
                if (!CollectionUtils.IsNullOrEmptyIList(hostOpenings))
                {
                    List<ContourAnalyzerByVectors> processedAnalyzers = AnalyzeProfileWithRespectToIntersectingOpenings(doc, hostOpenings);

                    if (!CollectionUtils.IsNullOrEmptyIList(processedAnalyzers))
                    {
                        // Holds every opening passed in again, not the filtered set, so each new
                        // analyzer tests all openings against its own contour.
                        List<HostOpening> openingsCopies = openings.Select(x => (HostOpening)x).ToList();
                        foreach (var analyzer in processedAnalyzers)
                        {
                            if (processedAnalyzers.Count > 1)
                            {
                                analyzer.ParentGuid = GUID;
                            }
                            // Checks this analyzer's InnerLoops, not the new analyzer's, so new
                            // analyzers get inside openings only if the original had some.
                            if (!CollectionUtils.IsNullOrEmptyIList(InnerLoops))
                            {
                                analyzer.AddAnyInsideOpeningLoops(openingsCopies);

                            }
                        }
                        return processedAnalyzers;
                    }
                }

            }
            return new List<ContourAnalyzerByVectors>() { this };
        }

        /// <summary>
        /// Clears the round, inner and Hermite spline loops before adding, so loops found earlier
        /// by FindLoops are discarded. The inner loops added are the openings' own ProfileCurves
        /// lists, and the ClosedLoopsOfFace cache is not refreshed.
        /// </summary>
        public void AddAnyInsideOpeningLoops(List<HostOpening> openings)
        {
            RoundLoops.Clear();
            InnerLoops.Clear();
            HermiteSplineLoops.Clear();
            var innerOpenings = openings.FindAll(x => x.ProfileCurves.IsLoopInsideLoopByCurveInsideCompletelyOrEndPoint(ContourLoop));
            if (!CollectionUtils.IsNullOrEmptyIList(innerOpenings))
            {
                InnerLoops.AddRange(innerOpenings.Select(x => x.ProfileCurves).ToList());
            }
        }
        /// <summary>
        /// Rebuilds the contour together with the openings that cross it. All curves are split at
        /// their intersections; pieces in front of a bounding plane or inside an opening are
        /// removed; overlaps along the contour are merged or dropped. The remaining pieces are then
        /// peeled into closed loops, and each loop becomes a new analyzer. Returns null whenever
        /// any stage fails or leaves unused curves.
        /// </summary>
        private List<ContourAnalyzerByVectors> AnalyzeProfileWithRespectToIntersectingOpenings(Document doc, List<HostOpening> openings)
        {

            try
            {

                List<HostOpening> intersectingHostOpenings = new List<HostOpening>();
                //find opening line intesections with the contour as those openings profiles should be remade together 
                // as they could create one profile later

                foreach (HostOpening opening in openings)
                {
                    // An opening is added once for each contour curve it intersects. An opening
                    // crossing two contour sides appears twice, and its curves are added twice to
                    // allCurves below.
                    for (int i = 0; i < ContourLoop.Count; i++)
                    {
                        if (!CollectionUtils.IsNullOrEmptyIList(opening.ProfileCurves.GetIntersectionPointsAndCurvesWithCurve(ContourLoop[i])))
                        {
                            intersectingHostOpenings.Add(opening);
                        }

                    }
                }

                if (!CollectionUtils.IsNullOrEmptyIList(intersectingHostOpenings))
                {
                    List<Curve> allCurves = new List<Curve>();
                    intersectingHostOpenings.ForEach(x => { allCurves.AddRange(x.ProfileCurves); });
                    allCurves.AddRange(ContourLoop.Select(x => x).ToList());
                    // The tolerance comes from the Doc property, while the doc parameter is passed
                    // on to the division.
                    var dividedLines = CurveArrayUtils.DivideCurvesByIntersections(allCurves, Doc.Application.ShortCurveTolerance, doc);

                    if (!CollectionUtils.IsNullOrEmptyIList(dividedLines))
                    {
                        dividedLines = CurveArrayUtils.Distinct(dividedLines);

                        // Continues only when the distinct divided pieces differ in number from
                        // the input curves, counted with any duplicates. An equal count is read as
                        // nothing having been split, and the method falls through to null.
                        if (!CollectionUtils.IsNullOrEmptyIList(dividedLines) && dividedLines.Count != allCurves.Count)
                        {
                            // Drops pieces with an end point in front of any bounding plane, then
                            // pieces inside an intersecting opening's profile.
                            dividedLines.RemoveAll(c => BP.AllPlanes.Any(p => p.IsCurveInFrontOfPlaneByAnyEndPoint(c)));
                            dividedLines.RemoveAll(c => intersectingHostOpenings.Any(loop => CurveArrayUtils.IsCurveInsideLoopCompletelyOrEndPoint(c, loop.ProfileCurves, doc)));

                            // Finds the opening curves that lie on contour curves. These are
                            // passed to the collinear merge so that they are treated as known
                            // overlaps.
                            var openingCurves = CurvesAnalyzer.FindCurvesOnCurves(ContourLoop, intersectingHostOpenings.Select(x => x.ProfileCurves).ToList());
                            dividedLines = CurveArrayUtils.ConnectecConnectedParallelCurves(dividedLines, openingCurves);

                            if (!CollectionUtils.IsNullOrEmptyIList(openingCurves))
                            {
                                foreach (var opening in intersectingHostOpenings)
                                {
                                    var calculatedOpeningCurves = CurvesAnalyzer.FindCurvesOnCurves(ContourLoop, opening.ProfileCurves);
                                    if (!CollectionUtils.IsNullOrEmptyIList(calculatedOpeningCurves))
                                    {
                                        // When an opening lies entirely within the bounding
                                        // planes, its pieces that overlap the contour are removed
                                        // so that the contour runs around the opening.
                                        if (opening.ProfileCurves.All(c => !BP.AllPlanes.Any(p => p.IsCurveInFrontOfPlaneByAnyEndPoint(c))))
                                        {
                                            dividedLines.RemoveAll(c => calculatedOpeningCurves.Any(lc => c.IsCurvesEqualAnyDirection(lc)));
                                        }
                                    }
                                }
                            }

                            // Starts from whichever piece is first after filtering. An empty list
                            // throws here, and the catch then returns null.
                            var newLoop = CurvesAnalyzer.FindContourLoop(dividedLines[0], dividedLines);// with the most outer curve
                            List<List<Curve>> loops = new List<List<Curve>>() { newLoop };
                            if (newLoop.CheckIfLoopIsClosed())
                            {
                                dividedLines.RemoveAll(c => newLoop.Any(lc => c.IsCurvesEqualAnyDirection(lc)));
                                // The remaining pieces are peeled into further closed loops, one
                                // at a time.
                                ProcessRemainingCurvesForContours(ref dividedLines, ref loops);

                                // Analyzers are built only when every piece ended up in some loop;
                                // leftover pieces lead to null.
                                if (CollectionUtils.IsNullOrEmptyIList(dividedLines))
                                {
                                    List<ContourAnalyzerByVectors> analyzers = new List<ContourAnalyzerByVectors>();
                                    //from loops creating analyzers
                                    foreach (var l in loops)
                                    {
                                        // Each loop becomes an analyzer on the same plane and
                                        // directions. It has no face infos, so its bounding planes
                                        // come from the loop's points.
                                        ContourAnalyzerByVectors cV = CreateContourAnalyzer(Doc, P, l, PV.Right, PV.Top);
                                        cV.DefineGeneralBoundings();
                                        //here we should remove uneccesary loops
                                        if (cV.CalculateProfileFromCurves(false)) // we should avoid joining curces because there could be two loops instead of one
                                        {
                                            cV.MakeCurvesGoToRightAndTop();
                                            analyzers.Add(cV);
                                        }
                                        else
                                        {
                                            // One loop that fails to form a profile discards the
                                            // analyzers already built for the others.
                                            return null;
                                        }
                                    }
                                    return analyzers;
                                }

                            }

                        }

                    }

                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// method  to get from not connected lines to curve loops
        /// </summary>
        /// <param name="dividedLines"></param>
        /// <param name="loops"></param>
        /// <returns></returns>
        private void ProcessRemainingCurvesForContours(ref List<Curve> dividedLines, ref List<List<Curve>> loops)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(dividedLines))
                {

                    List<Curve> newLoop = CurvesAnalyzer.FindContourLoop(dividedLines[0], dividedLines);

                    if (newLoop.CheckIfLoopIsClosed())
                    {
                        loops.Add(newLoop);
                        dividedLines.RemoveAll(c => newLoop.Any(lc => c.IsCurvesEqualAnyDirection(lc)));
                        if (!CollectionUtils.IsNullOrEmptyIList(dividedLines))
                        {
                            ProcessRemainingCurvesForContours(ref dividedLines, ref loops);
                        }
                    }

                }
            }

            catch { }
        }

        /// <summary>
        /// creates analyzer by just curves 
        /// </summary>
        /// <returns></returns>
        public bool CalculateProfileFromCurves( bool joinCollinearCurves = true)
        {
           
            try
            {
                List<Curve> initialCurves = _contourLoop;
                List<Curve> notDefinedCurves = new List<Curve>();

                var arrayList = FindLoops(initialCurves, ref notDefinedCurves, joinCollinearCurves);

                if (!CollectionUtils.IsNullOrEmptyIList(arrayList))
                {
                    ContourLoop = arrayList[0];
                    InnerLoops = arrayList.GetRange(1, arrayList.Count - 1);
                    return true;
                }
            }
            catch
            { }
            return false;
        }


        /// <summary>
        /// Uses the default tolerance 0.0001 and the current BP.
        /// </summary>
        public bool DefineBoundingCurvesForContour()
        {
            return DefineBoundingCurvesForContour(_contourLoop);
        }

        /// <summary>
        /// defines bounding curves for the profile
        /// </summary>
        /// <returns></returns>
        private bool DefineBoundingCurvesForContour(List<Curve> contourLoop, double tolerance = 0.0001)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(contourLoop))
                {

                    var profileModel = ProfileCurveUtils.GetProfileCurveModelByBoundingPlanes(contourLoop.Select(x => x).ToList(), BP,
                        tolerance, Doc);

                    if (profileModel != null)
                    {
                        _leftSide = profileModel.LeftSideCurves;
                        _rightSide = profileModel.RightSideCurves;
                        _bottomSide = profileModel.BottomCurves;
                        _topSide = profileModel.TopCurves;
                        return true;
                    }


                }

            }
            catch
            { }
            return false;

        }

        /// <summary>
        /// Recursively extracts loops from the given curves. The start curve is the first one with
        /// exactly one connected neighbour; failing that, it is the curve ending at the point that
        /// PointUtils.FindPoint selects along Right and Top. Each accepted loop's curves are
        /// removed before the next round. A rejected loop ends the recursion, and the remaining
        /// curves are dropped. With joinCollinearCurves false, the caller's own list loses the used
        /// curves.
        /// </summary>
        private void FindInnerLoops(List<Curve> curves, ref List<List<Curve>> loops, bool joinCollinearCurves, double tolerance = 0.0001)
        {
            if (joinCollinearCurves)
            {
              curves =  CurveArrayUtils.ConnectecConnectedParallelCurves(curves);
            }
            var initialCurvesPoints = curves.GetAllPoints();
            var pointToStartFrom = PointUtils.FindPoint(initialCurvesPoints, PV.Right, PV.Top);
            Curve innerCurveToBeginWith = curves.FirstOrDefault(x => !CollectionUtils.IsNullOrEmptyIList(CurveUtils.GetConnectedCurvesOnEndsOfCurve(curves, x, tolerance)) && CurveUtils.GetConnectedCurvesOnEndsOfCurve(curves, x, tolerance).Count == 1);
            if (innerCurveToBeginWith == null)
            {
                innerCurveToBeginWith = CurveUtils.GetCurveByEndPointEqualToPoint(curves, pointToStartFrom, tolerance);
            }
            if (curves.Count == 2)
            {
                // A closed pair containing an arc is taken whole and the method returns. Such a
                // loop would otherwise fail the "more than two curves" test when it had no arc, or
                // be extracted again and again.
                if (curves.Any(x => x is Arc) && curves.CheckIfLoopIsClosed(null, tolerance))
                {
                    loops.Add(curves);
                    return; ///avoiding infinite loop
                }
            }
            List<Curve> innerLoop = CurvesAnalyzer.FindContourLoop(innerCurveToBeginWith, curves, tolerance);
            // The && binds before the ||, so a loop is accepted when it is non-empty with more
            // than two curves, or when it contains any arc. Three lines pass, two lines fail, and
            // one arc with one line passes.
            if ((!CollectionUtils.IsNullOrEmptyIList(innerLoop) && innerLoop.Count > 2 || innerLoop.Any(x => x is Arc))) //that will prevent 2 point curve arc loop selection
            {
                loops.Add(innerLoop);
                innerLoop.ForEach(x =>
                {
                    curves.RemoveAll(c => c.IsCurvesEqual(x, tolerance));
                });
                if (!CollectionUtils.IsNullOrEmptyIList(curves))
                {
                    FindInnerLoops(curves, ref loops, joinCollinearCurves, tolerance);

                }
            }
        }

        #endregion

        #region Transforms

      

       

        /// <summary>
        /// Records the transform and replaces PV, the contour, the four sides, inner, round and
        /// spline loops, BP and the plane with transformed versions. FaceInfos, CornerPoints,
        /// AdditionalCurves and the cached ClosedLoopsOfFace, LeftToRightLine, ProfileByV and inner
        /// contour curves are not transformed. Calling it twice transforms the geometry twice,
        /// while AppliedTransform keeps only the last transform.
        /// </summary>
        public void ApplyTransform(Transform linkedTransfom)
        {
            AppliedTransform = linkedTransfom;
            if (PV != null)
            {
                 PV.GetTransformTo(linkedTransfom);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(ContourLoop))
            {
                ContourLoop = ContourLoop.GetCurvesTransformed(linkedTransfom);
            }


            if (!CollectionUtils.IsNullOrEmptyIList(BottomSide))
            {
                BottomSide = BottomSide.GetCurvesTransformed(linkedTransfom);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(TopSide))
            {
                TopSide = TopSide.GetCurvesTransformed(linkedTransfom);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(LeftSide))
            {
                LeftSide = LeftSide.GetCurvesTransformed(linkedTransfom);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(RightSide))
            {
                RightSide = RightSide.GetCurvesTransformed(linkedTransfom);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(_innerLoops))
            {
                var transformedLoops = new List<List<Curve>>();
                _innerLoops.ForEach(x =>
                {
                    transformedLoops.Add(x.GetCurvesTransformed(linkedTransfom));
                });
                _innerLoops = transformedLoops;
            }
            if (!CollectionUtils.IsNullOrEmptyIList(_roundLoops))
            {
                var transformedLoops = new List<List<Curve>>();
                _roundLoops.ForEach(x =>
                {
                    transformedLoops.Add(x.GetCurvesTransformed(linkedTransfom));
                });
                _roundLoops = transformedLoops;
            }
            if (!CollectionUtils.IsNullOrEmptyIList(_hermiteSplineLoops))
            {
                var transformedLoops = new List<List<Curve>>();
                _hermiteSplineLoops.ForEach(x =>
                {
                    transformedLoops.Add(x.GetCurvesTransformed(linkedTransfom));
                });
                _hermiteSplineLoops = transformedLoops;
            }

            if (BP != null)
            {
                BP.ApplyTransform(linkedTransfom);
            }

            if (P != null)
            {
                // The plane is rebuilt from its transformed origin and transformed normal.
                P = PlaneUtils.NewPlane(linkedTransfom.OfPoint(P.Origin), linkedTransfom.OfVector(P.Normal));
            }



        }

        /// <summary>
        /// Reorders and, where needed, reverses each side's curves relative to two neighbouring
        /// sides. The sides are processed in order: left, right, bottom, then top. Later calls
        /// therefore see sides already reordered by earlier ones; for example, BottomSide is
        /// processed against the LeftSide reordered just before.
        /// </summary>
        public void MakeCurvesGoToRightAndTop()
        {
            
            if (!CollectionUtils.IsNullOrEmptyIList(LeftSide))
            {
                LeftSide = ProfileCurveUtils.OrderedAndReversedCurves(LeftSide, BottomSide, RightSide);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(RightSide))
            {
                RightSide = ProfileCurveUtils.OrderedAndReversedCurves(RightSide, BottomSide, LeftSide);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(BottomSide))
            {
                BottomSide = ProfileCurveUtils.OrderedAndReversedCurves(BottomSide, LeftSide, TopSide);
            }
            if (!CollectionUtils.IsNullOrEmptyIList(TopSide))
            {
                TopSide = ProfileCurveUtils.OrderedAndReversedCurves(TopSide, LeftSide, BottomSide);
            }
        }

        /// <summary>
        /// Appends the sides in left, top, right, bottom order. Inner, round and spline loops are
        /// not included.
        /// </summary>
        public CurveArray ConvertContourCurvesToArray()
        {
            var curveArray = new CurveArray();
            if (!CollectionUtils.IsNullOrEmptyIList(LeftSide))
            {
                LeftSide.ForEach(c => { curveArray.Append(c); });
            }
            if (!CollectionUtils.IsNullOrEmptyIList(TopSide))
            {
                TopSide.ForEach(c => { curveArray.Append(c); });
            }
            if (!CollectionUtils.IsNullOrEmptyIList(RightSide))
            {
                RightSide.ForEach(c => curveArray.Append(c));
            }
            if (!CollectionUtils.IsNullOrEmptyIList(BottomSide))
            {
                BottomSide.ForEach(c => curveArray.Append(c));
            }
            return curveArray;
        }
        
        #endregion

        /// <summary>
        /// Returns the first side, checked in order left, right, bottom, top, that has a curve
        /// equal to c in either direction, or where either curve lies on the other within 1e-3. A
        /// short segment lying along part of a left-side curve gives LeftSide even if it also
        /// touches another side. None means no side matched.
        /// </summary>
        public PositionSide FindCurvePosition(Curve c)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(LeftSide) && LeftSide.Any(x => x.IsCurvesEqualAnyDirection(c) || x.IsOnCurve(c, 1e-3) || c.IsOnCurve(x, 1e-3)))
            {
                return PositionSide.LeftSide;
            }

            if (!CollectionUtils.IsNullOrEmptyIList(RightSide) && RightSide.Any(x => x.IsCurvesEqualAnyDirection(c) || x.IsOnCurve(c, 1e-3) || c.IsOnCurve(x, 1e-3)))
            {
                return PositionSide.RightSide;
            }

            if (!CollectionUtils.IsNullOrEmptyIList(BottomSide) && BottomSide.Any(x => x.IsCurvesEqualAnyDirection(c) || x.IsOnCurve(c, 1e-3) || c.IsOnCurve(x, 1e-3)))
            {
                return PositionSide.BottomSide;
            }

            if (!CollectionUtils.IsNullOrEmptyIList(TopSide) && TopSide.Any(x => x.IsCurvesEqualAnyDirection(c) || x.IsOnCurve(c, 1e-3) || c.IsOnCurve(x, 1e-3)))
            {
                return PositionSide.TopSide;
            }
            return PositionSide.None;
        }

        /// <summary>
        /// Computes the profile from ContourLoop, P and PV with the fixed true argument and the
        /// given options, replacing _profileByV. If it throws, the previous value is kept, which is
        /// null on a first call.
        /// </summary>
        public void CalculateProfileByVectors(Document doc = null, bool checkForOnlyOnSideBoundingPlanes= false, double curvesTolerance = 0.0001)
        {
            try
            {
                _profileByV = ProfileByVectorsAnalyzer.GetProfileByVectors(ContourLoop, P, PV, true, doc, checkForOnlyOnSideBoundingPlanes, curvesTolerance);
            }
            catch
            { }
        }

        



    }
}
