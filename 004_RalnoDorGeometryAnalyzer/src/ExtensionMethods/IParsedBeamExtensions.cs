/*
 * Reports whether a beam, parsed beam or wrapped element carries the Nailing Free Zone flag.
 */
using RalnoDor.ElementUtils;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using Autodesk.Revit.DB;
using System;

namespace RalnoDor.GeometryAnalyzer.ExtensionMethods
{
    public static class IParsedBeamExtensions
    {

        /// <summary>
        /// Each null along the chain yields false instead of throwing.
        /// </summary>
        public static Boolean IsNailingFreeZoneMember(this IParsedBeamWithCuts parsedBeam) => parsedBeam?.ParsedBeam?.IsNailingFreeZoneMember() ?? false;
        public static Boolean IsNailingFreeZoneMember(this IParsedBeam parsedBeam) => parsedBeam?.E?.IsNailingFreeZoneMember() ?? false;
        public static Boolean IsNailingFreeZoneMember(this IParsedElement parsedBeam) => parsedBeam?.E?.IsNailingFreeZoneMember() ?? false;
        
        /// <summary>
        /// Reads the boolean parameter from the instance or its type as a non-nullable value.
        /// </summary>
        public static Boolean IsNailingFreeZoneMember(this Element elem) => ParameterUtilsAc.GetParameterValueInstaceOrTypeBooleanNotNulable(elem, "Nailing Free Zone");
       

    }
}
