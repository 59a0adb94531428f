using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A possible cut on a parsed element: the faces it is made of, before a cut parser
    /// recognises it.
    /// </summary>
    public class CutInfo
    {
        /// <summary>
        /// The element the cut is on; the cuts parser sets it before any parser runs.
        /// </summary>
        public IParsedElement HostSolidData { get; set; }

        /// <summary>
        /// The kind of cut the faces or the detail stand for, as far as known before parsing.
        /// </summary>
        public CutType Type { get; set; }

        /// <summary>
        /// The side or end of the element the cut is on.
        /// </summary>
        public CutPosition Position { get; set; }

        /// <summary>
        /// The cutting detail (a family instance hosted on the element) a detail-driven cut comes
        /// from; null for a cut recognised from faces.
        /// </summary>
        public Element CuttingElement { get; set; }

        /// <summary>
        /// The faces that make the cut.
        /// </summary>
        public List<FaceInfo> CutFaces { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// Faces on the same planes as the cut faces.
        /// </summary>
        public List<FaceInfo> CutFacesOnSamePlanes { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// The cut faces and those on their planes, each once.
        /// </summary>
        public List<FaceInfo> AllFaces => CutFaces.Union(CutFacesOnSamePlanes).ToList();
    }
}
