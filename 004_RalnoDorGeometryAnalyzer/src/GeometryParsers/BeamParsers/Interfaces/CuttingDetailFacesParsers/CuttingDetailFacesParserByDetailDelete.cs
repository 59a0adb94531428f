/*
 * Finds which faces of a parsed beam were produced by a hosted detail. It temporarily deletes the
 * detail, captures the beam's solid without it, and compares that solid with the original. The
 * detail-free solid is intersected with a clone of the beam's joined solid. Faces of that
 * intersection are then matched against the beam's non-bounding faces: cylindrical ones by radius
 * vector, planar ones by normal and plane. If this finds nothing and the intersection failed or
 * had zero volume, the method instead returns beam faces that have no counterpart on the
 * detail-free solid. An error returns whatever was collected so far, possibly an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Geometry;
using RalnoDor.ElementUtils;
using RalnoDor.Utilities;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces.CuttingDetailFacesParsers
{
    public class CuttingDetailFacesParserByDetailDelete : ICuttingDetailFacesParser
    {
        private DocumentContainer _docH;
        private ISolidExtractor _solidsExtractor;
        private Common.ValueProviders.Interfaces.IValueProvider<List<Solid>, List<FaceInfo>> _beamFacesCollector;
        
        /// <summary>
        /// The solid extractor and face collector are fixed implementations; only the document
        /// container comes from the caller, and it must support sub-transactions.
        /// </summary>
        public CuttingDetailFacesParserByDetailDelete(DocumentContainer docH) 
        {
            _solidsExtractor = new Implementations.JoinedSolidExtractor();
            _beamFacesCollector = new Implementations.SimpleFaceInfoCollectorFromSolids();
            _docH = docH;        
        }

        public List<FaceInfo> AnalyzeDetailForFaces(IParsedElement parsedElement, Element hosted, Transform t)
        {
            var res = new List<FaceInfo>();
            // Tracks whether the sub-transaction still needs closing, so the catch block closes it
            // only when an error struck between start and commit.
            bool subTransactionOpen = false;

            try
            {
                // The joined solid is cloned before the deletion so that the beam's geometry with
                // the detail survives regeneration.
                var parsedBeamJSClon = SolidUtils.Clone(parsedElement.JoinedSolid);
                Solid dSolid = null;
                _docH.StartSubTransaction();
                subTransactionOpen = true;
                // The delete happens inside the sub-transaction so that CommitSubTransaction(true)
                // can undo it; if a step up to that call throws, the sub-transaction is closed in
                // the catch below so the detail is restored.
                DocumentUtils.DeleteElement(hosted);
                // Regeneration is needed so the extractor reads geometry without the deleted
                // detail.
                _docH.RegenerateDocument();

                var solids = _solidsExtractor.Get(parsedElement.E, t, SolidUtilities.GetVisibleSolids);
                if (!CollectionUtils.IsNullOrEmptyIList(solids))
                {
                    // Solids with zero or negative volume are dropped; the first remaining one,
                    // cloned, stands for the beam without the detail.
                    solids?.RemoveAll(x => x.Volume.IsLessOrEqual(0));
                    if (!CollectionUtils.IsNullOrEmptyIList(solids))
                    {
                        dSolid = SolidUtils.Clone(solids.FirstOrDefault());
                    }
                }

                // The flag is cleared before the commit, so a failure inside the commit is not
                // followed by a second commit attempt in the catch.
                subTransactionOpen = false;
                _docH.CommitSubTransaction(true);
                // Regenerates again so that later reads reflect the document after the
                // sub-transaction closes.
                _docH.RegenerateDocument();

                if (dSolid != null)
                {
                    // Set when the intersection cannot be used, which enables the volume-based
                    // fallback below.
                    bool forceFindByVolume = false;
                    try
                    {
                        // If the intersection in one operand order gives null or zero volume, the
                        // reverse order is tried.
                        Solid res_intersect = BooleanOperationsUtils.ExecuteBooleanOperation(dSolid, parsedBeamJSClon, BooleanOperationsType.Intersect);
                        if (res_intersect == null || res_intersect.Volume.IsDoublesEqual(0))
                        {
                            res_intersect = BooleanOperationsUtils.ExecuteBooleanOperation(parsedBeamJSClon, dSolid, BooleanOperationsType.Intersect);
                        }
                        if (res_intersect != null)
                        {
                            var interesectionFIs = _beamFacesCollector.Provide(new List<Solid>() { res_intersect });
                            if (!CollectionUtils.IsNullOrEmptyIList(interesectionFIs))
                            {
                                // Only faces absent from the bounding faces are candidates, so the
                                // beam's outer boundary is never reported as a detail face.
                                var parsedFaces = parsedElement.Faces.FindAll(x => 
                                                                            !parsedElement.BF.Contains(x, true, true, true, true));

                                foreach (var fi in interesectionFIs)
                                {
                                    if (fi.F is CylindricalFace)
                                    {
                                        CylindricalFace cf = fi.F as CylindricalFace;
                                        XYZ cfRadii = cf.get_Radius(0);

                                        // Cylinders match when their radius vector at index 0
                                        // equals the intersection face's. Those candidates are
                                        // kept only if the intersection face lies on them within
                                        // 0.01.
                                        List<FaceInfo> onTheSameRadiusFIs = parsedFaces.FindAll(f => f.F is CylindricalFace && (f.F as CylindricalFace).get_Radius(0).AreEqual(cfRadii));
                                        
                                        if (!CollectionUtils.IsNullOrEmptyIList(onTheSameRadiusFIs))
                                        {
                                            res.AddRange(onTheSameRadiusFIs.FindAll(snf => fi.F.IsOnFace(snf.F, true, 0.01)));
                                        }
                                    }
                                    else if (fi.F is PlanarFace)
                                    {
                                        // A planar candidate needs a normal parallel to the
                                        // intersection face's in either direction, within 0.0001,
                                        // and its C point on that face's plane within 0.001. The
                                        // intersection face must then lie on it within 0.001.
                                        List<FaceInfo> onPlaneFIs = parsedFaces.FindAll(f => f.F is PlanarFace &&
                                                                                                                                f.N.AreEqualInAnyDirection(fi.N, 0.0001) &&
                                                                                                                                fi.P.IsOnPlane(f.C, 0.001));
                                        if (!CollectionUtils.IsNullOrEmptyIList(onPlaneFIs))
                                        {
                                            List<FaceInfo> onFaceFIs = onPlaneFIs.FindAll(snf => fi.F.IsOnFace(snf.F, true, 0.001));
                                            if (!CollectionUtils.IsNullOrEmptyIList(onPlaneFIs))
                                            {
                                                // When any edge of the intersection face is not a
                                                // line, the face's C point must also lie on the
                                                // candidate, which drops matches that only share a
                                                // plane.
                                                if (!fi.EdgesAllAsCurves.All(x=> x is Line))
                                                {
                                                    onFaceFIs.RemoveAll(snf => !fi.C.IsOnFace(snf.F, 0.0001));
                                                }

                                                if (!CollectionUtils.IsNullOrEmptyIList(onPlaneFIs))
                                                {
                                                    res.AddRange(onFaceFIs);
                                                }                                               
                                            }                                            
                                        }
                                    }
                                }
                            }
                            else if(CollectionUtils.IsNullOrEmptyIList(interesectionFIs) && res_intersect.Volume.IsDoublesEqual(0))
                            {
                                // Reached only when the intersection produced no faces and has
                                // zero volume.
                                forceFindByVolume = true;                               
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An error in the boolean operation or in face collection also triggers
                        // the fallback.
                        forceFindByVolume = true;
                    }
                    // The fallback works by difference: a non-bounding beam face counts as cut by
                    // the detail when the detail-free solid has no matching face. It is skipped
                    // when both solids have the same number of faces.
                    if (CollectionUtils.IsNullOrEmptyIList(res) && forceFindByVolume)
                    {
                        var parsedFaces = parsedElement.Faces.FindAll(x => !parsedElement.BF.Contains(x, true, true, true, true));

                        if (!CollectionUtils.IsNullOrEmptyIList(parsedFaces))
                        {
                            var dFaces = _beamFacesCollector.Provide(new List<Solid>() { dSolid });
                            if (!CollectionUtils.IsNullOrEmptyIList(dFaces) && dFaces.Count != parsedElement.Faces.Count)
                            {
                                foreach (var fi in parsedFaces)
                                {
                                    if (fi.F is CylindricalFace)
                                    {
                                        CylindricalFace cf = fi.F as CylindricalFace;
                                        XYZ axis = cf.Axis;
                                        XYZ cfRadii = cf.get_Radius(0);
                                        double radius = FaceUtils.GetCylindricalFaceRadius(cf);
                                        Curve axisCurve = PointExtensions.NewLine(cf.Origin, axis, false);
                                        // A cylindrical face matches when the radius vectors agree
                                        // in either direction, the scalar radii are equal, and the
                                        // other face's origin lies on this face's axis line and
                                        // equals its origin.
                                        if (CollectionUtils.IsNullOrEmptyIList(dFaces.FindAll(f => f.F is CylindricalFace && 
                                                                                                                                          (f.F as CylindricalFace).get_Radius(0).AreEqualInAnyDirection(cfRadii, 0.0001) &&
                                                                                                                                          radius.IsDoublesEqual(FaceUtils.GetCylindricalFaceRadius(f.F as CylindricalFace)) &&
                                                                                                                                          axisCurve.IsOnCurve((f.F as CylindricalFace).Origin, 0.001) &&
                                                                                                                                          cf.Origin.ArePointsEqual((f.F as CylindricalFace).Origin))))
                                        {
                                            res.Add(fi);
                                        }
                                    }
                                    else if(fi.F is PlanarFace)
                                    {
                                        // A planar face matches with an equal normal, a shared
                                        // plane within 0.001 and overlap within 0.001; no match
                                        // means the face exists only while the detail is present.
                                        if (CollectionUtils.IsNullOrEmptyIList(dFaces.FindAll(f => f.F is PlanarFace && 
                                                                                               f.N.AreEqual(fi.N) && 
                                                                                               fi.P.IsOnPlane(f.C, 0.001) &&
                                                                                               fi.F.IsOnFace(f.F, true, 0.001))))
                                        {
                                            res.Add(fi);
                                        }                                        
                                    }
                                }
                            }
                        }                     
                    }                    
                }
            }
            catch (Exception e)
            {
                // If an error struck while the detail was deleted, the sub-transaction is still
                // committed with true and the document regenerated, so the deletion is not left
                // pending; errors raised here are ignored.
                if (subTransactionOpen)
                {
                    try
                    {
                        _docH.CommitSubTransaction(true);
                        _docH.RegenerateDocument();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // A beam face can appear more than once when several intersection faces match it.
            return res;
        }
    }
}
