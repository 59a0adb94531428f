using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.DataClasses
{
    /// <summary>
    /// One closed loop of a profile, as its curves.
    /// </summary>
    public class SimpleProfileModel
    {
        public List<Curve> Curves { get; }

        public SimpleProfileModel(List<Curve> curves)
        {
            Curves = curves;
        }
    }
}
