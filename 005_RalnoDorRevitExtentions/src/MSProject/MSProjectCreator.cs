/*
 * Turns the rows of a DataTable into a Microsoft Project model and writes it as XML. Create must
 * run before WriteToXML, since it builds the Project held in p. Create nests each row under one
 * task per name in levels, numbers all tasks depth first, makes every phased leaf task a successor
 * of every task in the next lower phase, and adds one base calendar. The id field is a running
 * counter used by BuildFlatTree and reset by Create.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Data;

namespace RalnoDor.Revit.Extentions.MSProject
{
    public class MSProjectCreator
    {
        private DataTable dt;

        /// <summary>
        /// These are the column names for each outline level, top first; a name joined with '+'
        /// combines several columns, as GetNode shows.
        /// </summary>
        private string[] levels;

        private int id;

        private Project p;

        public MSProjectCreator(DataTable dt, string[] levels)
        {
            this.dt = dt;
            this.levels = levels;
        }

        /// <summary>
        /// A name with '+' joins the columns' values with single spaces. Mark "M1" and Type "Wall"
        /// give "M1 Wall", while an empty Mark gives just "Wall", because no space is added while
        /// the result is still empty.
        /// </summary>
        private string GetNode(DataRow dr, string index)
        {
            if (index.IndexOf('+') < 0)
            {
                return dr[index].ToString();
            }

            string[] ids = index.Split('+');
            string nodeValue = "";
            foreach (string id in ids)
            {
                if (nodeValue.Length > 0)
                {
                    nodeValue += " ";
                }
                nodeValue += dr[id].ToString();
            }
            return nodeValue;
        }

        private List<ProjectTaskNode> BuildTreeAndPhases(Dictionary<int, List<ProjectTaskNode>> phaseList, List<int> phases)
        {
            // tasks maps the concatenated names along a path to its node and holds only non-leaf
            // nodes. Rows that share upper levels share those summary tasks, while every row gets
            // a leaf of its own.
            var tasks = new Dictionary<string, ProjectTaskNode>();

            List<ProjectTaskNode> rootNodes = new List<ProjectTaskNode>();
            foreach (DataRow dr in dt.Rows)
            {
                string pathKey = null;
                // Hours to whole minutes, truncated: 2.75 gives 165. Parsing relies on the culture
                // set in Create. Rows under one minute, or with no number of hours, are skipped
                // entirely.
                double.TryParse(dr["Duration"].ToString(), out double durationHours);
                int duration = (int)(durationHours * 60.0);
                if (duration <= 0)
                {
                    continue;
                }

                bool isValid = false;
                ProjectTaskNode newNode = null;

                for (int i = 0; i < levels.Length; i++)
                {


                    // An empty name at any level sets isValid and ends the row there; nodes
                    // already made for earlier levels stay, and the row gets no phase.
                    string taskName = GetNode(dr, levels[i]);
                    if (!String.IsNullOrEmpty(taskName))
                    {

                        ProjectTaskNode parent = null;
                        if (pathKey != null)
                        {
                            // The parent is the node stored for the path so far, which exists
                            // because every non-leaf level is found in or added to tasks before
                            // the next level runs.
                            parent = tasks[pathKey];
                            pathKey += taskName;
                        }
                        else
                        {
                            pathKey = taskName;
                        }

                        if (!tasks.ContainsKey(pathKey))
                        {
                            newNode = new ProjectTaskNode();
                            newNode.Name = taskName;
                            // Outline levels start at 1 for the first name in levels.
                            newNode.OutlineLevel = (i + 1).ToString();

                            newNode.IsNull = 0;
                            newNode.IsNullSpecified = true;

                            newNode.FixedCostAccrual = ProjectTaskFixedCostAccrual.Item3;
                            newNode.FixedCostAccrualSpecified = true;

                            // Set last node values
                            if (i == levels.Length - 1)
                            {
                                int hours = duration / 60;
                                int minutes = duration % 60;
                                // This is an ISO 8601 duration built from the minutes: 165 gives
                                // "PT2H45M0S".
                                newNode.RemainingDuration = "PT" + hours.ToString() + "H" + minutes.ToString() + "M" + "0S";
                                // A row with no number for its cost costs nothing.
                                decimal.TryParse(dr["Cost"].ToString(), out decimal cost);
                                newNode.RemainingCostSpecified = true;
                                // The cost is stored times 100, so 12.34 becomes 1234.
                                newNode.RemainingCost = (cost * 100);

                                newNode.CostSpecified = true;
                                newNode.Cost = cost * 100;

                                newNode.FixedCostSpecified = true;
                                newNode.FixedCost = (float)cost * 100;
                            }
                            else
                            {
                                tasks.Add(pathKey, newNode);
                            }

                            if (parent != null)
                            {
                                parent.AddChild(newNode);
                            }
                            else
                            {
                                rootNodes.Add(newNode);
                            }
                        }
                    }
                    else
                    {
                        isValid = true;
                        break;
                    }
                }

                if (!isValid)
                {
                    // Update dependencies
                    int phase = 0;
                    // Only a BID_Phase that parses as a positive integer is recorded. phases keeps
                    // each value once, and phaseList keeps the leaf nodes of each phase.
                    if (int.TryParse(dr["BID_Phase"].ToString(), out phase) && phase > 0)
                    {
                        newNode.Phase = phase;
                        if (!phases.Contains(phase))
                        {
                            phases.Add(phase);
                        }

                        if (!phaseList.ContainsKey(phase))
                        {
                            phaseList.Add(phase, new List<ProjectTaskNode>());
                        }
                        phaseList[phase].Add(newNode);
                    }
                }
            }
            return rootNodes;
        }

        private void BuildFlatTree(List<ProjectTaskNode> flatList, List<ProjectTaskNode> nodes)
        {
            foreach (ProjectTaskNode node in nodes)
            {
                // Numbering is depth-first pre-order: a root A with children B and C gets IDs 1, 2
                // and 3, and UID equals ID.
                node.ID = id.ToString();
                node.UID = node.ID;
                flatList.Add(node);
                id++;
                BuildFlatTree(flatList, node.ChildNodes);
            }
        }


        private void ApplyPhases(List<ProjectTaskNode> allNodes, Dictionary<int, List<ProjectTaskNode>> phaseList, List<int> phases)
        {
            foreach (ProjectTaskNode node in allNodes)
            {

                // Dependencies
                int phase = node.Phase;
                // Tasks with no phase (0, which is not in phases) and tasks of the lowest phase
                // get no predecessors, since IndexOf returns -1 and 0 for them.
                if ((phases.IndexOf(phase) - 1) < 0)
                {
                    continue;
                }

                // With phases 1, 3 and 5, a phase-5 task gets a link to every phase-3 task and
                // none to phase 1.
                int parentPhase = phases[phases.IndexOf(phase) - 1];

                var predecessorLinks = new List<ProjectTaskPredecessorLink>();
                foreach (ProjectTaskNode pnode in phaseList[parentPhase])
                {
                    var plink = new ProjectTaskPredecessorLink();
                    // UIDs are set by BuildFlatTree, so Create has to run it before ApplyPhases.
                    plink.PredecessorUID = pnode.UID;
                    predecessorLinks.Add(plink);
                }
                node.PredecessorLink = predecessorLinks.ToArray();
            }
        }

        public Project Create()
        {
            // The culture makes duration and cost parsing use a period as the decimal separator;
            // it stays set on the calling thread after Create returns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            this.p = new Project();

            var phaseList = new Dictionary<int, List<ProjectTaskNode>>();
            var phases = new List<int>();

            var nodes = this.BuildTreeAndPhases(phaseList, phases);
            // Phases are sorted ascending so ApplyPhases can take the previous entry as the next
            // lower phase.
            phases.Sort();


            var flat = new List<ProjectTaskNode>();
            // id restarts at 1 so each Create call numbers tasks from 1.
            id = 1;
            this.BuildFlatTree(flat, nodes);
            this.ApplyPhases(flat, phaseList, phases);

            this.p.Tasks = flat.ToArray();

            ProjectCalendar[] pc = new ProjectCalendar[1];
            ProjectCalendar calendar = new ProjectCalendar();
            calendar.UID = 1.ToString();
            calendar.Name = "Standard";
            calendar.IsBaseCalendarSpecified = true;
            calendar.IsBaseCalendar = 1;

            pc[0] = calendar;
            this.p.Calendars = pc;

            return this.p;
        }

        public void WriteToXML(string fileName)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Project));
            // FileMode.Create overwrites any existing file; the Project written is the one from
            // the last Create call.
            System.IO.Stream writer = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            serializer.Serialize(writer, this.p);

            writer.Close();
        }
    }
}
