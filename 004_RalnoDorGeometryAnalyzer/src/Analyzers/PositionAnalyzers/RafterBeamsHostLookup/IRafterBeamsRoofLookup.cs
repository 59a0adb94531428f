/*
 * Defines the contract for finding the roof that hosts each rafter and writing host marks. Beams
 * and roofs each come from their own provider and are narrowed by their own multi-composite
 * filter, and beams are parsed with BeamsParser. RoofBelongsToBeamFilterFactory builds a
 * composition filter from a parsed beam, which can then test roofs against that beam.
 */
using System.Collections.Generic;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup
{
    public interface IRafterBeamsRoofLookup
    {
        IValueProvider<Document, List<Element>> BeamsProvider { get; set; }
        IMultiCompositionFilter<Element> MultiRafterBeamsFilter { get; set; }

        IBeamParserWithMarkingCollector BeamsParser { get; set; }

        IValueProvider<Document, List<Element>> RoofProvider { get; set; }
        IMultiCompositionFilter<Element> MultiRoofsFilter { get; set; }



        /// <summary>
        /// Both accessors read and write Element parameters as object values.
        /// </summary>
        IValueGeterAndSetter<Element, Parameter, object> BeamRoofHostMarkParameterProvider { get; set; }
        IValueGeterAndSetter<Element, Parameter, object> HostMarkParameterProvider { get; set; }

        IFactory<ICompositionFilter<Element>, IParsedBeam> RoofBelongsToBeamFilterFactory { get; set; }
            
        /// <summary>
        /// Runs the lookup and write pass and reports success as a bool.
        /// </summary>
        bool SearchAndWriteHostId();



    }

}
