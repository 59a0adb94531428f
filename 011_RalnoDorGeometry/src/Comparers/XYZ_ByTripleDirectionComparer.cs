using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders points along the main direction; points level along it by the second direction, then by the third.
    /// </summary>
    public class XYZ_ByTripleDirectionComparer : IComparer<XYZ>
    {
        private readonly XYZ_ByDirectionComparer[] _comparers;

        public XYZ_ByTripleDirectionComparer(XYZ mainVector, XYZ secondaryVector, XYZ thirdVector)
        {
            _comparers = new[] { new XYZ_ByDirectionComparer(mainVector), new XYZ_ByDirectionComparer(secondaryVector), new XYZ_ByDirectionComparer(thirdVector) };
        }

        public int Compare(XYZ x, XYZ y)
        {
            foreach (var comparer in _comparers)
            {
                var result = comparer.Compare(x, y);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
