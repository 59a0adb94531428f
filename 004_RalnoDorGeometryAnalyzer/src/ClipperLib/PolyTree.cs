/*
 * Acts as the root of a polygon tree, where m_AllPolys tracks nodes alongside the root's inherited
 * m_Childs, and Clear empties both.
 */
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.ClipperLib
{
    public class PolyTree : PolyNode
    {
        internal List<PolyNode> m_AllPolys = new List<PolyNode>();

        public void Clear()
        {
            for (int i = 0; i < m_AllPolys.Count; i++)
                m_AllPolys[i] = null;
            m_AllPolys.Clear();
            m_Childs.Clear();
        }

        public PolyNode GetFirst()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return null;
        }

        public int Total
        {
            get
            {
                int result = m_AllPolys.Count;
                // The count drops by one when m_AllPolys starts with a node other than the first
                // root child.
                if (result > 0 && m_Childs[0] != m_AllPolys[0]) result--;
                return result;
            }
        }

    }
}
