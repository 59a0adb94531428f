using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders points along a direction: the point furthest against it comes first.
    /// </summary>
    public class XYZ_ByDirectionComparer : IComparer<XYZ>
    {
        private readonly XYZ _direction;

        public XYZ_ByDirectionComparer(XYZ direction)
        {
            _direction = direction.Normalize();
        }

        public int Compare(XYZ x, XYZ y)
        {
            var difference = (x - y).DotProduct(_direction);
            return Math.Abs(difference) < 1e-9 ? 0 : Math.Sign(difference);
        }
    }
}
