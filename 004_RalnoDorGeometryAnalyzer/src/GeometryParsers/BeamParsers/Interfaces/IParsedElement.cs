using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IParsedElement
    {
        string ElementUID { get; set; }
        Document Doc { get; set; }
        
        Element E { get; set; }

        PositionVectors ElementPv { get; set; }

        PositionVectors PV { get; set; }

        BoundingPlanes BPInitial { get; set; }

        BoundingPlanes BP { get; set; }

        BoundingPlanes BPOriginal { get; set; }

        BoundingPlanes BpByElementPv { get; set; }

        bool UseBpOriginalGeometry { get; set; }

        BoundingPlanes BpOriginalGeometry { get; set; }

        Solid JoinedSolid { get; set; }

        /// <summary>
        /// All faces where LC is on the face plane
        /// </summary>
        List<FaceInfo> Faces { get; set; }

        BoundingFaces BF { get; set; }

        List<CutInfo> InitialCutouts { get; set; }

        /// <summary>
        /// Built from the solids' rectangular box, so it differs from the beam's own centre line
        /// when ends are cut.
        /// </summary>
        Curve LC_by_Solids { get; }//the line of math center of whole unit without extenions/torn off cuts by unit rectangular box. Be carefull it is not beam center line but a proection on the geometry oF unit with torn off cuts

        double L_by_Solids { get; }
        double W_by_Solids { get; }
        double H_by_Solids { get; }
        //same with regard of PV
        double L_by_Solids_PV { get;  }
        double W_by_Solids_PV { get;}
        double H_by_Solids_PV { get; }

        /// <summary>
        /// The analyzer keeps computed markings here under the "Markings" key.
        /// </summary>
        Dictionary<string, object> AdditionalCachedProperties { get; set; }
    }

}
