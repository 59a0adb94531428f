/*
 * Turns a Revit element into a PositionVectors set of six opposite side directions, using either
 * an instance transform or the family instance's facing and hand orientations. Each calculator
 * returns null for elements of the wrong kind. The provider tests its registered predicates in
 * list order and uses the first calculator that matches. It falls back to the beam calculator when
 * none match.
 */
using System;
using System.Collections.Generic;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using PointExtensions = RalnoDor.Geometry.Extensions.PointExtensions;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
  /// <summary>
  /// Calculator for DirectShape Family,
  /// Directshape is good beacuse it domv`t have position change by  family editor
  /// But also directshape hasn`t Host,Structural_Framing_Type_Name parameter
  /// So its likely beam element for all other thinks, just position vectors should be calculated as described here
  /// </summary>
  public class PositionVectorsCalculatorForDirectShape : IPositionVectorsCalculator
  {
    /// <summary>
    /// Only the first GeometryInstance among the top-level geometry objects is used, and its
    /// transform basis supplies the directions. The result is null when the element is not a
    /// DirectShape or has no such instance.
    /// </summary>
    public PositionVectors Calculate(Element element, Transform t)
    {
      if (element is DirectShape ds)
      {
        var geometry = ds.GetGeometryElement(null, true, false, ViewDetailLevel.Fine, null);
        if (geometry != null)
        {
          foreach (var geometryObject in geometry)
          {
            if (geometryObject is GeometryInstance)
            {
              var geometryInstance = geometryObject as GeometryInstance;
              if (geometryInstance != null)
              {
                var result = new PositionVectors
                {
                    TableSide = geometryInstance.Transform.BasisY,
                }; result.TopSide = result.Back.Negate();
                result.Right = geometryInstance.Transform.BasisZ;
                result.Left = result.Right.Negate();
                result.FenceSideOp = geometryInstance.Transform.BasisX;
                result.FenceSide = result.Bottom.Negate();
                return result;
              }
            }

          }

        }
      }

      return null;
    }
  }

  public class PositionVectorsCalculatorStructuralColumns : IPositionVectorsCalculator
  {
    public PositionVectors Calculate(Element element, Transform t)
    {


      if (element is FamilyInstance fi)
      {
        var result = new PositionVectors();
        var tr = fi.GetTransform();

        // The directions are the instance transform's Z, Y and X axes, each paired with its
        // negation.
        result.Right = tr.BasisZ;
        result.Left = result.Right.Negate();
        result.Bottom = tr.BasisY;
        result.Top = result.Bottom.Negate();
        result.Back = tr.BasisX;
        result.Front = result.Back.Negate();

        return result;
      }
      return null;
    }
  }

  public class BeamPositionVectorsCalculator : IPositionVectorsCalculator
  {
    public PositionVectors Calculate(Element element, Transform t)
    {
      if (element is FamilyInstance fi)
      {
        var result = new PositionVectors();
        // Back follows the facing direction and Right the hand direction. Bottom is their
        // normalized cross product, so the three form a perpendicular set when facing and hand are
        // perpendicular.
        result.Back = fi.FacingOrientation;
        result.Front = result.Back.Negate();
        result.Right = fi.HandOrientation;
        result.Left = result.Right.Negate();
        result.Bottom = fi.FacingOrientation.CrossProduct(fi.HandOrientation).Normalize();
        result.Top = result.Bottom.Negate();
        
        // The extra transform is applied only when one is supplied and it actually moves
        // something.
        if(t != null && !t.IsIdentity)
        {
          result.GetTransformTo(t);
        }
        return result;
      }

      return null;
    }
  }

  public class PositionVectorsCalculatorForDetailsInCncMachine : IPositionVectorsCalculator
  {
    public PositionVectors Calculate(Element element, Transform t)
    {
      if (element is FamilyInstance fi)
      {
        var result = new PositionVectors();
        result.TableSide = fi.FacingOrientation;
        result.TopSide = result.Back.Negate();
        result.Right = fi.HandOrientation;
        result.Left = result.Right.Negate();
        result.FenceSideOp = fi.FacingOrientation.CrossProduct(fi.HandOrientation).Normalize();
        result.FenceSide = result.Bottom.Negate();

        // This is a quarter turn about the Left axis through the origin. Right and Left lie on
        // that axis, so they are not rotated.
        var tAroundX = Transform.CreateRotation(result.Left, Math.PI / 2);
        result.TableSide = tAroundX.OfVector(result.TableSide);
        result.TopSide = tAroundX.OfVector(result.TopSide);
        result.FenceSideOp = tAroundX.OfVector(result.FenceSideOp);
        result.FenceSide = tAroundX.OfVector(result.FenceSide);

        // For hand-flipped instances, the vectors are turned half a turn about FenceSide, and
        // AppliedTransform is then reset to identity.
        if (fi.HandFlipped)
        {
          var tAroundZ = Transform.CreateRotation(result.FenceSide, Math.PI);
          result.GetTransformTo(tAroundZ);
          result.AppliedTransform = Transform.Identity;
        }
        return result;
      }

      return null;
    }
  }

  public class PositionVectorsCalculatorsProvider : IValueProvider<Element, IPositionVectorsCalculator>
  {
    private List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>> _positionVectorsParsers = new List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>>();

    public PositionVectorsCalculatorsProvider(List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>> positionVectorsParsers)
    {
      // A null list is rejected, but an empty one is allowed; with an empty list every element
      // gets the beam calculator.
      if (positionVectorsParsers == null)
      {
        throw new ArgumentNullException();
      }
      _positionVectorsParsers = positionVectorsParsers;
    }

    public IPositionVectorsCalculator Provide(Element item)
    {
      // Predicates are tried in list order and the first match wins, so more specific entries must
      // come before general ones.
      var result = _positionVectorsParsers.Find(x => x.Item1(item));
      if (result != null)
      {
        return result.Item2;
      }

      return new BeamPositionVectorsCalculator();
    }
  }
}
