using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.ClipperLib
{
    /// <summary>
    /// A node of a polygon tree, holding the polygons nested in it.
    /// </summary>
    public class PolyNode
    {
        internal List<PolyNode> m_Childs = new List<PolyNode>();
    }
}
