/*
 * Extends ProjectTask with a phase number and a list of child tasks, both marked XmlIgnore so they
 * stay out of the serialized XML; MSProjectCreator uses them to build the task tree and the phase
 * links.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    public class ProjectTaskNode : ProjectTask
    {
        private List<ProjectTaskNode> childs;
        private int phase;
        [XmlIgnore]
        public int Phase
        {
            get { return phase; }
            set { phase = value; }
        }

        [XmlIgnore]
        public List<ProjectTaskNode> ChildNodes
        {
            get { return this.childs; }
        }

        /// <summary>
        /// The list is created here and has no setter, so ChildNodes is never null and grows only
        /// through AddChild.
        /// </summary>
        public ProjectTaskNode()
        {
            this.childs = new List<ProjectTaskNode>();
        }

        public void AddChild(ProjectTaskNode task)
        {
            this.childs.Add(task);
        }
    }
}
