/*
 * Plain data holders that pair a model curve with the elements grouped to it, each with its mark
 * and unique id.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    public class SortCurvesData
    {
        public ModelCurve Curve = null;
        public List<ElementData> Elements = null;

    }

    public class ElementData
    {
        public Element Element = null;
        public string SMmark;
        public string ElementUID;
    }
}
