/*
 * Derives the boundary profile of a Revit host object or face as a CurveArray, and splits such
 * profiles into top, bottom, left and right curves. For a host object, CalculateProfile opens a
 * SubTransaction, deletes non-specialty-equipment inserts, calls
 * WallSweepUtils.RemoveSweepsAndReveals, reads the analysis face and then rolls back so the
 * deletions are undone. The profile paths collect one face loop into two parallel CurveArrays and
 * run the line-only copy through ProceedLinesData grouping and JoinProfileLines, which merges
 * consecutive collinear segments. A non-empty joined result replaces the raw loop. The other
 * helpers pick highest-Z tessellation points, average points, compare curves by endpoints and
 * build a ProfileCurveModel whose top and bottom lists are swapped and reoriented against given
 * directions.
 */
using RalnoDor.CollectionExtensions;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using RalnoDor.ElementUtils.WallUtils;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;
using RalnoDor.Geometry.DataClasses;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
	/// <summary>
	/// Has only static members; the one piece of shared state is the public OPTIMIZATION flag, read
	/// by every CalculateProfile(HostObject) call.
	/// </summary>
	public class BaseProfileManager
	{
		/// <summary>
		/// When true and the SubTransaction was rolled back, CalculateProfile skips its final
		/// RegenerateDocument call; with the default false, a regeneration follows the rollback
		/// whenever anything was deleted. Being public static and mutable, a change applies to all
		/// later calls.
		/// </summary>
		public static bool OPTIMIZATION_REPLACE_REGENERATE_WITH_ROLLBACK = false;

		/// <summary>
		/// Returns the joined profile of the host's analysis face as it is without inserts, sweeps
		/// and reveals. Any failure reaching the outer catch returns whatever profile held at that
		/// point, possibly empty. The predicate is evaluated before any deletion, so it sees the
		/// host with its inserts present; a null predicate means nothing is cached.
		/// </summary>
		public static CurveArray CalculateProfile(HostObject hostObject, Predicate<HostObject> isAdditionalDataCachablePredicate, Action<GeometryObject> cacheAdditionalData, Plane currentLayerPlane = null)
		{
			CurveArray profile = new CurveArray();
			try
			{
				// Collected before the SubTransaction starts, so the ids refer to elements that
				// still exist.
				IList<ElementId> elementIds = GetHostObjectInserts(hostObject, true);
				bool requirementsMeet = isAdditionalDataCachablePredicate?.Invoke(hostObject) ?? false;
				CurveArray posssibleCurveArray = new CurveArray();
				// All deletions happen inside this SubTransaction, so they are temporary; Start
				// needs an open Transaction on this document, and if it fails the outer catch
				// returns an empty profile.
				SubTransaction analyzMasterLocking = new SubTransaction(hostObject.Document);
				analyzMasterLocking.Start();
				try
				{
					bool flag = false;
					foreach (ElementId insertID in elementIds)
					{
						Element elementInserted = CollectorUtils.GetElement(hostObject.Document, insertID);
						// Specialty equipment inserts stay in place and still shape the face read
						// below; every other insert is deleted.
						if (!CategoryUtils.IsElementOfCategory(elementInserted, BuiltInCategory.OST_SpecialityEquipment))
						{
							DocumentUtils.DeleteElement(elementInserted);
							flag = true;
						}
					}

					bool sweepRemoved = WallSweepUtils.RemoveSweepsAndReveals(hostObject);
					bool deletedAny = flag || sweepRemoved; // execute Or because of laziness
					if (deletedAny)
					{
						DocumentRefreshUtils.RegenerateDocument(hostObject.Document); // regenerate because of deleted inserts, otherwise it is possible to get opening profile based on inserts
					}

					// The default face comes from GetFaceForOpeningAnalysis; a given plane swaps
					// in the top face of the host cut by that plane, but a null cut keeps the
					// default face.
					GeometryObject faceForAnalysis = hostObject.GetFaceForOpeningAnalysis();
					if (currentLayerPlane != null)
					{
						Face cutFace = new ReintersectOnLayerByPlane().CutWithPlaneGetTopFace(hostObject, currentLayerPlane);
						if (cutFace != null)
						{
							faceForAnalysis = cutFace;
						}
					}

					// Fills profile and posssibleCurveArray with the same edges while the
					// deletions are still in effect, before the rollback below.
					GetProfiles(faceForAnalysis, profile, posssibleCurveArray);
					if (requirementsMeet) // depends on target purpose for elements implements this predicate and profiles are used
					{
						cacheAdditionalData(faceForAnalysis);
					}

					bool hasRollback = false;
					// Status is checked so RollBack is only attempted on a SubTransaction that is
					// still started.
					if (analyzMasterLocking.GetStatus() == TransactionStatus.Started)
					{
						analyzMasterLocking.RollBack();
						hasRollback = true;
					}
					bool rollbackToRegenerateOptimization = hasRollback && OPTIMIZATION_REPLACE_REGENERATE_WITH_ROLLBACK; // then regenerate is not needed because RollBack do regenerate
					if (deletedAny && !rollbackToRegenerateOptimization) // check for documenst changing beacuase rollaback, deleted elments restaurin back, so need to regeneerate doc
					{
						DocumentRefreshUtils.RegenerateDocument(hostObject.Document);
					}
				}
				catch(Exception) // probably main document opened read only
				{
					// The error path rolls back and regenerates whatever was or was not deleted,
					// and the raw arrays keep any edges added before the failure.
					analyzMasterLocking.RollBack();
					DocumentRefreshUtils.RegenerateDocument(hostObject.Document);
				}
				// Runs after the SubTransaction has ended, on the curve arrays filled earlier.
				profile = GetProfile(posssibleCurveArray, profile);
			}
			catch { }
			return profile;
		}

		/// <summary>
		/// Passes includeShadows through and asks FindInserts also for rectangular openings,
		/// embedded walls and shared embedded inserts; CalculateProfile deletes from this list.
		/// </summary>
		public static IList<ElementId> GetHostObjectInserts(HostObject hostObject, bool includeShadows = true)
		{
			return hostObject.FindInserts(true, includeShadows, true, true);
		}

		/// <summary>
		/// Same profile pipeline as the host overload but without touching the document. An
		/// unsupported face type leaves both arrays empty, so the result is an empty CurveArray.
		/// </summary>
		public static CurveArray CalculateProfile(GeometryObject faceForAnalysis)
		{
			CurveArray profile = new CurveArray();
			try
			{
				CurveArray posssibleCurveArray = new CurveArray();
				try
				{
					GetProfiles(faceForAnalysis, profile, posssibleCurveArray);
				}
				catch { }
				profile = GetProfile(posssibleCurveArray, profile);
			}
			catch { }
			return profile;
		}

		/// <summary>
		/// Any non-empty joined result replaces the raw loop; the four-curve test alone does not
		/// decide it. Example: a six-edge L-shaped loop joins to six lines, the test returns false,
		/// yet those six lines still replace the raw profile. If any raw curve is not a Line, the
		/// joined array stays empty and the raw loop is returned.
		/// </summary>
		private static CurveArray GetProfile(CurveArray posssibleCurveArray, CurveArray profile)
		{
			CurveArray rectangularCurveArr = new CurveArray();
			if (IsCurveArrayRectangleAndJoinSegments(ref posssibleCurveArray, out rectangularCurveArr))
			{
				profile = rectangularCurveArr;
			}
			if (rectangularCurveArr.Size > 0)
			{
				profile = rectangularCurveArr;
			}
			return profile;
		}

		/// <summary>
		/// Both arrays get separate AsCurve results for each edge of the loop picked by
		/// GetLongestEdgeLoop; faces other than planar and cylindrical leave both untouched.
		/// </summary>
		private static void GetProfiles(GeometryObject geometryObject, CurveArray profile, CurveArray posssibleCurveArray)
		{
			if (geometryObject is PlanarFace)
			{
				PlanarFace go = geometryObject as PlanarFace;
				if (go.EdgeLoops != null && !go.EdgeLoops.IsEmpty)
				{
					foreach (Edge edge in go.EdgeLoops.GetLongestEdgeLoop())
					{
						profile.Append(edge.AsCurve());
						posssibleCurveArray.Append(edge.AsCurve());
					}
				}
			}
			else if (geometryObject is CylindricalFace)
			{
				CylindricalFace cylinder = geometryObject as CylindricalFace;
				if (cylinder.EdgeLoops != null && !cylinder.EdgeLoops.IsEmpty)
				{
					foreach (Edge edge in cylinder.EdgeLoops.GetLongestEdgeLoop())
					{
						profile.Append(edge.AsCurve());
						posssibleCurveArray.Append(edge.AsCurve());
					}
				}
			}
		}

		/// <summary>
		/// Same pipeline as CalculateProfile(GeometryObject), with the rectangle step inlined and
		/// FillProfile doing the edge collection.
		/// </summary>
		public static CurveArray CalculateProfileFromFace(Face face)
		{
			CurveArray profile = new CurveArray();
			try
			{
				CurveArray posssibleCurveArray = new CurveArray();
				FillProfile(profile, posssibleCurveArray, face);

				CurveArray rectangularCurveArr = new CurveArray();
				if (IsCurveArrayRectangleAndJoinSegments(ref posssibleCurveArray, out rectangularCurveArr))
				{
					profile = rectangularCurveArr;
				}
				if (rectangularCurveArr.Size > 0)
				{
					profile = rectangularCurveArr;
				}
			}
			catch { }
			return profile;
		}

		/// <summary>
		/// Returns every edge loop except the one with the greatest summed length, taken as the
		/// outer boundary, in ascending length order, with straight loops replaced by their joined
		/// form. A null face gives an empty list.
		/// </summary>
		public static List<List<Curve>> CalculateInnerLoopsFromFace(Face face)
		{
			var profile = new List<List<Curve>>();
			if (face == null)
			{
				return profile;
			}
			try
			{
				CurveArray posssibleCurveArray = new CurveArray();
				if (face is PlanarFace)
				{
					PlanarFace go = face as PlanarFace;
					if (go.EdgeLoops != null && !go.EdgeLoops.IsEmpty)
					{
						foreach (EdgeArray edgeLoop in go.EdgeLoops)
						{
							List<Curve> curves = new List<Curve>();
							foreach (Edge edge in edgeLoop)
							{
								curves.Add(edge.AsCurve());
							}
							profile.Add(curves);
						}
					}
				}
				else if (face is CylindricalFace)
				{
					CylindricalFace cylinder = face as CylindricalFace;
					if (cylinder.EdgeLoops != null && !cylinder.EdgeLoops.IsEmpty)
					{
						foreach (EdgeArray edgeLoop in cylinder.EdgeLoops)
						{
							List<Curve> curves = new List<Curve>();
							foreach (Edge edge in edgeLoop)
							{
								curves.Add(edge.AsCurve());
							}
							profile.Add(curves);
						}
					}
				}

				// OrderBy is stable, so loops of equal total length keep their EdgeLoops order.
				profile = profile.OrderBy(x => x.Sum(curve => curve.ApproximateLength)).ToList();
				// For another face type, or a face without loops, the list is empty here and
				// RemoveAt(-1) throws, so the outer catch returns the empty list.
				profile.RemoveAt(profile.Count - 1); // remove outher loop for face

				for (var i = 0; i < profile.Count; i++)
				{
					List<Curve> edgeLoop = profile[i];
					CurveArray crvArrOfLoop = new CurveArray();
					try
					{
						var lines = new List<Line>();
						// Only loops free of arcs and Hermite splines are cast; any other non-line
						// curve type makes Cast throw, and the per-loop catch leaves that loop as
						// collected.
						if (!edgeLoop.Any(x => x is Arc))
						{
							if (!edgeLoop.Any(x => x is HermiteSpline))
							{
								lines = edgeLoop.Cast<Line>().ToList();
							}
						}
						// An empty lines list fails the count check and leaves crvArrOfLoop empty,
						// so that loop stays unchanged; otherwise any non-empty joined result
						// replaces it, rectangle or not.
						if (IsCurveArrayRectangleAndJoinSegments(lines, out crvArrOfLoop))
						{
							profile[i] = crvArrOfLoop.ToList();
						}
						if (crvArrOfLoop.Size > 0)
						{
							profile[i] = crvArrOfLoop.ToList();
						}
					}
					catch { }
				}
			}
			catch { }
			return profile;
		}

		private static void FillProfile(CurveArray profile, CurveArray posssibleCurveArray, GeometryObject go)
		{
			if (go is PlanarFace)
			{
				PlanarFace planarFace = go as PlanarFace;
				if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty) // if is is possible prevent exceptions
				{
					foreach (Edge edge in planarFace.EdgeLoops.GetLongestEdgeLoop())
					{
						profile.Append(edge.AsCurve());
						posssibleCurveArray.Append(edge.AsCurve());
					}
				}
			}
			else if (go is CylindricalFace)
			{
				CylindricalFace cylinder = go as CylindricalFace;
				if (cylinder.EdgeLoops != null && !cylinder.EdgeLoops.IsEmpty)
				{
					foreach (Edge edge in cylinder.EdgeLoops.GetLongestEdgeLoop())
					{
						profile.Append(edge.AsCurve());
						posssibleCurveArray.Append(edge.AsCurve());
					}
				}
			}
		}

		/// <summary>
		/// True only when joining leaves exactly four curves; the output is filled whenever there
		/// are at least three lines, so callers may use it even on false. Example: a triangle gives
		/// three joined lines and false.
		/// </summary>
		public static bool IsCurveArrayRectangleAndJoinSegments(List<Line> profileLines, out CurveArray rectangularCurveArr)
		{
			rectangularCurveArr = new CurveArray();
			if (profileLines != null && profileLines.Count > 2)
			{
				IsCurveArrayRectangleAndJoinSegments(ref rectangularCurveArr, profileLines);
			}

			if (rectangularCurveArr.Size == 4)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Any null or non-Line curve aborts with false and an empty output, so arcs never reach
		/// the join. The ref input is never reassigned.
		/// </summary>
		public static bool IsCurveArrayRectangleAndJoinSegments(ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
		{
			rectangularCurveArr = new CurveArray();
			if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
			{
				var profileLines = new List<Line>();
				foreach (Curve curve in posssibleCurveArray)
				{
					if (curve != null)
					{
						if (curve is Line)
						{
							profileLines.Add(curve as Line);
							continue;
						}
					}
					rectangularCurveArr = new CurveArray();
					return false;
				}
				IsCurveArrayRectangleAndJoinSegments(ref rectangularCurveArr, profileLines);
			}

			if (rectangularCurveArr.Size == 4)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Groups and orders the lines with ProceedLinesData, then appends the joined result of
		/// every group to the same output array.
		/// </summary>
		private static void IsCurveArrayRectangleAndJoinSegments(ref CurveArray rectangularCurveArr, List<Line> profileLines)
		{
			List<List<Curve>> sortedCurves = new ProceedLinesData(profileLines).GetLinesContinuos();
			JoinProfileLines(rectangularCurveArr, sortedCurves);

		}

		public static void JoinProfileLines(CurveArray rectangularCurveArr, List<List<Curve>> sortedCurves)
		{
			foreach (List<Curve> listCurve in sortedCurves)
			{
				JoinProfileLines(rectangularCurveArr, listCurve);
			}
		}

		/// <summary>
		/// Keeps one pending curve: when the next curve starts where the pending one ends and
		/// CanJoinLines accepts the pair, both become one line from the pending start to the next
		/// end; otherwise the pending curve is appended and the next becomes pending.
		/// </summary>
		public static void JoinProfileLines(CurveArray rectangularCurveArr, List<Curve> listCurve)
		{
			Curve previousCurve = null;
			foreach (Curve c in listCurve)
			{
				if (previousCurve == null)
				{
					previousCurve = c;
					continue;
				}

				if (previousCurve.GetEndPoint(1).IsAlmostEqualTo(c.GetEndPoint(0)))
				{
					if (CanJoinLines(c, previousCurve))
					{
						previousCurve = LineUtils.NewLine(previousCurve.GetEndPoint(0), c.GetEndPoint(1), true);
					}
					else
					{
						rectangularCurveArr.Append(previousCurve);
						previousCurve = c;
					}
				}
				else
				{
					rectangularCurveArr.Append(previousCurve);
					previousCurve = c;
				}
			}
			// The last pending curve may continue the first output curve when the loop began
			// mid-edge. Example: (5,0)-(10,0), (10,0)-(10,4), (10,4)-(0,4), (0,4)-(0,0),
			// (0,0)-(5,0): four are appended, then pending (0,0)-(5,0) ends where element 0
			// starts, both run along X, so element 0 becomes (0,0)-(10,0) and four curves remain.
			if (previousCurve != null)
			{
				bool added = false;
				try
				{
					// On an empty output, index 0 throws, the catch swallows it and the pending
					// curve is appended. The check uses element 0 of the shared array, the first
					// curve of the first group.
					Curve firstFromRect = rectangularCurveArr[0];

					if (previousCurve.GetEndPoint(1).IsAlmostEqualTo(firstFromRect.GetEndPoint(0)))
					{
						if (CanJoinLines(firstFromRect, previousCurve))
						{
							Line last = LineUtils.NewLine(previousCurve.GetEndPoint(0), firstFromRect.GetEndPoint(1), true);
							rectangularCurveArr[0] = last;
							added = true;
						}
					}
				}
				catch { }
				if (!added)
				{
					rectangularCurveArr.Append(previousCurve);
				}
			}
		}

		/// <summary>
		/// Joinable means both GetVectorOfCurve results exist and are almost equal, so collinear
		/// lines pointing opposite ways are not joined.
		/// </summary>
		private static bool CanJoinLines(Curve c, Curve previousCurve)
		{
			XYZ vectorOfCurve_1 = c.GetVectorOfCurve();
			XYZ prevVectorOfSideAB = previousCurve.GetVectorOfCurve();
			if (vectorOfCurve_1 != null && prevVectorOfSideAB != null && vectorOfCurve_1.IsAlmostEqualTo(prevVectorOfSideAB))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Endpoint order matters: a curve and its reversed copy compare unequal.
		/// </summary>
		public static bool IsCurvesEqual(Curve curve, Curve curve_2)
		{
			if (curve.GetEndPoint(0).IsAlmostEqualTo(curve_2.GetEndPoint(0)) && curve.GetEndPoint(1).IsAlmostEqualTo(curve_2.GetEndPoint(1)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Mean of the endpoint Z values, e.g. (0,0,2)-(3,0,6) gives 4; a null curve or a failure
		/// also gives 0.
		/// </summary>
		public static double AverageZOfCurve(Curve c)
		{
			try
			{
				if (c != null)
				{
					return (c.GetEndPoint(0).Z + c.GetEndPoint(1).Z) / 2;
				}
			}
			catch { }
			return 0;
		}
		/// <summary>
		/// Returns the tessellation points sharing the highest rounded Z, or an empty list when no
		/// point is found.
		/// </summary>
		public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
		{
			List<XYZ> unsortedPoints = new List<XYZ>();
			try
			{
				double maxZ = double.MinValue;
				Dictionary<double, List<XYZ>> pointsByZ = new Dictionary<double, List<XYZ>>();
				if (profile != null)
				{
					foreach (Curve c in profile)
					{
						if (c != null)
						{
							try
							{
								foreach (XYZ p in c.Tessellate())
								{
									if (p != null)
									{
										try
										{
											double currentZ = p.Z;

											// Rounding with RoundOff(5) before comparing puts
											// points differing only in tiny noise under one key.
											currentZ = currentZ.RoundOff(5);

											// A new entry is made only when Z rises strictly above
											// the running maximum, so keys never repeat and are
											// added in rising order; points at lower levels stay
											// in older entries. Example: Z values 1, 3, 3, 2 give
											// {1:[p1], 3:[p2,p3]} and the result [p2,p3].
											if (currentZ > maxZ)
											{
												maxZ = currentZ;
												pointsByZ.Add(currentZ, new List<XYZ>() { p });
											}
											else if (currentZ.IsDoublesEqual(maxZ))
											{
												pointsByZ[maxZ].Add(p);
											}
										}
										catch { }
									}
								}
							}
							catch { }
						}
					}
					if (pointsByZ.Count > 0)
					{
						// Last() takes the entry added most recently, the highest level, since
						// entries are only added and never removed.
						KeyValuePair<double, List<XYZ>> max = pointsByZ.Last();
						return max.Value;
					}
				}
			}
			catch { }
			return unsortedPoints;
		}

		/// <summary>
		/// Same selection as GetMaxZProfilePoints, but each point is first mapped through
		/// t.Inverse, so Z is measured in t's frame and the returned points are in that frame; a
		/// failure on one point drops the rest of that curve through the per-curve catch.
		/// </summary>
		public static List<XYZ> GetMaxZProfilePointsFloor(CurveArray profile, Transform t)
		{
			List<XYZ> unsortedPoints = new List<XYZ>();
			try
			{
				double maxZ = double.MinValue;
				Dictionary<double, List<XYZ>> pointsByZ = new Dictionary<double, List<XYZ>>();
				if (profile != null)
				{
					foreach (Curve c in profile)
					{
						if (c != null)
						{
							try
							{
								foreach (XYZ p in c.Tessellate())
								{
									if (p != null)
									{
										XYZ newP = t.Inverse.OfPoint(p);
										double currentZ = newP.Z.RoundOff(5);
										if (currentZ > maxZ)
										{
											maxZ = currentZ;
											pointsByZ.Add(currentZ, new List<XYZ>() { newP });
										}
										else if (currentZ.IsDoublesEqual(maxZ))
										{
											pointsByZ[maxZ].Add(newP);
										}
									}
								}
							}
							catch { }
						}
					}
					if (pointsByZ.Count > 0)
					{
						KeyValuePair<double, List<XYZ>> max = pointsByZ.Last();
						return max.Value;
					}
				}
			}
			catch { }
			return unsortedPoints;
		}

		/// <summary>
		/// Arithmetic mean of the non-null points, e.g. (0,0,0) and (2,4,0) give (1,2,0); a null
		/// list, or one holding only nulls, gives null.
		/// </summary>
		public static XYZ GetMiddlePoint(List<XYZ> points)
		{
			XYZ result = null;
			try
			{
				XYZ sum = null;
				int count = 0;
				foreach (XYZ p in points)
				{
					if (p != null)
					{
						count++;
						if (sum == null)
						{
							sum = p;
						}
						else
						{
							sum += p;
						}
					}
				}
				if (sum != null)
				{
					return sum / count;
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// True if any entry has the same endpoints in the same order; a null list is caught and
		/// gives false.
		/// </summary>
		public static bool IsCurvesEqual(Curve c, List<Curve> curves)
		{
			try
			{
				foreach (Curve curve in curves)
				{
					if (IsCurvesEqual(c, curve))
					{
						return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Splits a closed profile into top, bottom, left and right curves relative to leftDir and
		/// topDir. Any failure is swallowed and returns the model as filled so far.
		/// </summary>
		public static ProfileCurveModel GetProfileCurveModel(CurveArray profile, XYZ leftDir, XYZ topDir, bool fixTopBottomDirections = true)
		{
			ProfileCurveModel result = new ProfileCurveModel();
			List<Curve> newList = new List<Curve>();
			try
			{
				// The sorted copy gives the two extreme curves as ordered by
				// CurveByDirectionComparer along leftDir; their positions are then found in the
				// unsorted loop order, where -1 means no match.
				CurveByDirectionComparer dirCompar = new CurveByDirectionComparer(leftDir, false);

				newList = profile.ToList();
				List<Curve> sorted = profile.ToList();
				sorted.Sort(dirCompar);

				Curve leftSide = sorted.First();
				Curve rightSide = sorted.Last();
				int leftIndex = -1;
				int rightIndex = -1;
				if (leftSide != null)
				{
					try
					{
						leftIndex = newList.FindIndex(x =>
						{
							return CurveUtils.IsCurvesEqual(x, leftSide, CurveUtils.Tolerance);
						});
					}
					catch { }
				}
				if (rightSide != null)
				{
					try
					{
						rightIndex = newList.FindIndex(x =>
						{
							return CurveUtils.IsCurvesEqual(x, rightSide, CurveUtils.Tolerance);
						});
					}
					catch { }
				}

				// Three-curve profiles keep one side curve and split the other two by loop order:
				// lower index to top, higher to bottom. Example: a side at index 1 puts curve 0 on
				// top and curve 2 at the bottom.
				if (profile.Size == 3)
				{
					// The left candidate is the side unless the right candidate is a line along +Z
					// or -Z, in which case the right candidate becomes the side curve.
					bool firstIsVertical = (leftIndex != -1) ? true : false;
					try
					{
						if (profile[rightIndex] is Line)
						{
							Line line_a = profile[rightIndex] as Line;
							if (line_a != null)
							{
								if (line_a.Direction.IsAlmostEqualTo(XYZ.BasisZ) || line_a.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
								{
									firstIsVertical = false;
								}
							}
						}
					}
					catch { }

					int firstIndex = leftIndex;
					if (!firstIsVertical)
					{
						firstIndex = rightIndex;
					}

					if (firstIndex == 0)
					{
						result.TopCurves.Add(newList[1]);
						result.BottomCurves.Add(newList[2]);
					}
					else if (firstIndex == 1)
					{
						result.TopCurves.Add(newList[0]);
						result.BottomCurves.Add(newList[2]);
					}
					else if (firstIndex == 2)
					{
						result.TopCurves.Add(newList[0]);
						result.BottomCurves.Add(newList[1]);
					}

					if (firstIsVertical)
					{
						result.LeftSideCurves.Add(newList[leftIndex]);
					}
					else
					{
						result.RightSideCurves.Add(newList[rightIndex]);
					}
				}
				else
				{
					// Classification is skipped only when both indices are 0. With rightIndex >
					// leftIndex, indices outside [leftIndex, rightIndex] go to top and those
					// inside to bottom; with rightIndex < leftIndex it is reversed. Example: four
					// curves with leftIndex 3 and rightIndex 1 make curve 0 bottom and curve 2
					// top.
					if (leftIndex != 0 || rightIndex != 0) // avoid if wrond order take, when element is above base lower limit
					{
						for (int i = 0; i < newList.Count; i++)
						{
							if (i != leftIndex && i != rightIndex)
							{
								if (rightIndex > leftIndex)
								{
									if (i > rightIndex || i < leftIndex)
									{
										result.TopCurves.Add(newList[i]);
									}
									else if (i > leftIndex || i < rightIndex)
									{
										result.BottomCurves.Add(newList[i]);
									}
								}
								else
								{
									if (i > leftIndex || i < rightIndex)
									{
										result.BottomCurves.Add(newList[i]);
									}
									else if (i > rightIndex || i < leftIndex)
									{
										result.TopCurves.Add(newList[i]);
									}
								}
							}
						}
					}

					// Uses the vector from the middle of the leftIndex curve to the middle of the
					// rightIndex curve: if IsVectorPointingToSide accepts it for leftDir the two
					// keep their roles, otherwise they swap. An index of -1 throws here into the
					// outer catch.
					if (VectorUtils.GetVector(newList[leftIndex].GetMiddlePointOfCurve(), newList[rightIndex].GetMiddlePointOfCurve()).IsVectorPointingToSide(leftDir, 0d))
					{
						result.LeftSideCurves.Add(newList[leftIndex]);
						result.RightSideCurves.Add(newList[rightIndex]);
					}
					else
					{
						result.LeftSideCurves.Add(newList[rightIndex]);
						result.RightSideCurves.Add(newList[leftIndex]);
					}
				}

				// Swapping runs before sorting, so the sort applies to the final top and bottom
				// lists.
				SwapTopWithBottomIfNeeded(result, topDir);

				// Reassigns both lists in SortCurvesByVectorEnsureConectability order along
				// leftDir, the order the direction pass below walks.
				result.TopCurves = SortCurvesByVectorEnsureConectability.Sort(result.TopCurves, leftDir);
				result.BottomCurves = SortCurvesByVectorEnsureConectability.Sort(result.BottomCurves, leftDir);

				/* It is used for creation Grids profile, we need to have top and bottom profiles with defined curves directions.
				 */
				if (fixTopBottomDirections)
				{
					// TOp curves
					bool fixRest = false;
					// Curves with a negative dot product against leftDir are reversed, and after
					// the first reversal, later curves perpendicular to leftDir are reversed too;
					// perpendicular curves before it stay. Example: dot products 0, -2, 0, 3 keep
					// curve 0, reverse curves 1 and 2, keep curve 3.
					for (int i = 0; i < result.TopCurves.Count; i++)
					{
						double product = result.TopCurves[i].GetVectorOfCurve().DotProduct(leftDir);
						if (product.IsDoublesEqual(0))
						{
							if (fixRest)
							{
								// Reversal rebuilds the curve as a bound line between the swapped
								// endpoints, so a non-line curve becomes straight.
								result.TopCurves[i] = LineUtils.NewLineBound(result.TopCurves[i].GetEndPoint(1), result.TopCurves[i].GetEndPoint(0));
							}
						}
						else if (product < 0)
						{
							result.TopCurves[i] = LineUtils.NewLineBound(result.TopCurves[i].GetEndPoint(1), result.TopCurves[i].GetEndPoint(0));
							fixRest = true;
						}
					}

					// Bottom curves
					fixRest = false;
					// fixRest was reset just above, so the bottom pass applies the same rules from
					// a fresh start.
					for (int i = 0; i < result.BottomCurves.Count; i++)
					{
						double product = result.BottomCurves[i].GetVectorOfCurve().DotProduct(leftDir);
						if (product.IsDoublesEqual(0))
						{
							if (fixRest)
							{
								result.BottomCurves[i] = LineUtils.NewLineBound(result.BottomCurves[i].GetEndPoint(1), result.BottomCurves[i].GetEndPoint(0));
							}
						}
						else if (product < 0)
						{
							result.BottomCurves[i] = LineUtils.NewLineBound(result.BottomCurves[i].GetEndPoint(1), result.BottomCurves[i].GetEndPoint(0));
							fixRest = true;
						}
					}
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Swaps the top and bottom lists by comparing their extreme points along topDirection;
		/// nothing happens when either list is null or empty.
		/// </summary>
		public static void SwapTopWithBottomIfNeeded(ProfileCurveModel curveModel, XYZ topDirection)
		{
			if (!curveModel.TopCurves.IsNullOrEmptyIList() && !curveModel.BottomCurves.IsNullOrEmptyIList())
			{
				List<XYZ> topPoints = curveModel.TopCurves.GetAllPoints(false, false);
				List<XYZ> bottomPoints = curveModel.BottomCurves.GetAllPoints(false, false);

				XYZ_ByDirectionComparer xyz_Comparer = new XYZ_ByDirectionComparer(topDirection);
				topPoints.Sort(xyz_Comparer);
				bottomPoints.Sort(xyz_Comparer);

				// Both lists are sorted with the same comparer, so Last() is each list's extreme
				// point; the swap happens only when Compare returns exactly 1 for the bottom point
				// against the top point.
				if (xyz_Comparer.Compare(bottomPoints.Last(), topPoints.Last()) == 1)
				{
					List<Curve> t = curveModel.TopCurves;
					curveModel.TopCurves = curveModel.BottomCurves;
					curveModel.BottomCurves = t;
				}
			}
		}
	}
}
