/*
 * Builds a frame model of a host: GenerateFrame parses beam family instances into FrameBeams,
 * after which the collect methods fill in each parsed beam's connected and intersecting beams and
 * its cached "Markings" list. These later steps read FrameBeams, so GenerateFrame must run first,
 * and CollectMarkingInfoForTopPlates adds to the markings that CollectMarkingInfo stores.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.FrameModel
{
    public class FrameModelNew
    {

        public Autodesk.Revit.DB.Element Host { get; set; }
        public List<IParsedBeam> FrameBeams { get; set; } = new List<IParsedBeam>();
       
        public IBeamParserWithMarkingCollector BeamGeometryParser { get; set; }
        public IConnectedParsedBeamsCollector ConnectedElementsCollector { get; set; }
        public IConnectedParsedBeamsCollector IntersectingElementsCollector { get; set; }
        public IMarkingInfoCollector TopPlatesExternalIntersectionsMarkingsProvider { get; set; }
      

        /// <summary>
        /// All collaborators and the host are required except the top plates markings provider,
        /// which may be null and is then skipped.
        /// </summary>
        public FrameModelNew(IBeamParserWithMarkingCollector beamGeometryParser,
            IConnectedParsedBeamsCollector connectedParsedBeamsCollector,
             IConnectedParsedBeamsCollector intersectingElementsCollector,
             IMarkingInfoCollector topPlatesExternalIntersectionsMarkingsProvider,
             Autodesk.Revit.DB.Element frameHost)
        {
            if (beamGeometryParser == null || connectedParsedBeamsCollector == null || intersectingElementsCollector == null || frameHost == null)
                throw new ArgumentNullException();

            Host = frameHost;
          
            BeamGeometryParser = beamGeometryParser;
            ConnectedElementsCollector = connectedParsedBeamsCollector;
            IntersectingElementsCollector = intersectingElementsCollector;
            TopPlatesExternalIntersectionsMarkingsProvider= topPlatesExternalIntersectionsMarkingsProvider;
        }

        /// <summary>
        /// Leaves every collaborator null; they must be set through the properties before the
        /// methods that use them are called.
        /// </summary>
        public FrameModelNew()
        {
            
        }
       

        /// <summary>
        /// Returns false only for a null or empty list. Beams that the parser returns null for are
        /// skipped, so true can come back with nothing added. Parsed beams are appended, so calling
        /// it twice duplicates them.
        /// </summary>
        public bool GenerateFrame(List<Autodesk.Revit.DB.FamilyInstance> frameBeams)
        {
            if (CollectionUtils.IsNullOrEmptyIList(frameBeams)) return false;

            foreach (var beam in frameBeams)
            {

                // The identity transform parses each beam with no coordinate change.
                var parsedBeam = BeamGeometryParser.Parse(beam, Autodesk.Revit.DB.Transform.Identity);

                if (parsedBeam != null)
                    FrameBeams.Add(parsedBeam);
            }

            return true;
        }



        public void CollectConnectedFrameBeams()
        {
            // Each beam is checked against the whole FrameBeams list, which includes that beam
            // itself.
            FrameBeams.ForEach(x => { x.ConnectedBeams = ConnectedElementsCollector.CollectConnectedBeams(x, FrameBeams); });
        }
        public void CollectIntersectingFrameBeams()
        {
            FrameBeams.ForEach(x => { x.IntersectingBeams = IntersectingElementsCollector.CollectConnectedBeams(x, FrameBeams); });
        }
        public void CollectMarkingInfo()
        {
            foreach (var frameBeam in FrameBeams)
            {
                // Overwrites any earlier "Markings" entry for the beam.
                frameBeam.AdditionalCachedProperties["Markings"] = BeamGeometryParser.MarkingCollector.CalculateBeamMarkings(frameBeam);
            }
        }

        /// <summary>
        /// Matches top plates to parsed beams by UniqueId and appends the provider's markings to
        /// the beam's existing "Markings" list, creating a new list when the entry is absent or is
        /// not a List&lt;MarkingInfo&gt;. Exceptions are swallowed.
        /// </summary>
        public void CollectMarkingInfoForTopPlates(List<Autodesk.Revit.DB.FamilyInstance> topPlates)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(topPlates) && TopPlatesExternalIntersectionsMarkingsProvider!=null)
                {
                    foreach (var frameBeam in FrameBeams)
                    {
                        if (topPlates.Any(x => x.UniqueId == frameBeam.E.UniqueId))
                        {
                            var markings = TopPlatesExternalIntersectionsMarkingsProvider?.CalculateBeamMarkings(frameBeam);
                            if (!CollectionUtils.IsNullOrEmptyIList(markings))
                            {
                                var frameBeamFaceMarkings = new List<MarkingInfo>();
                                if (frameBeam.AdditionalCachedProperties?.ContainsKey("Markings") == true)
                                {
                                    // The cached list is extended in place, so running this twice
                                    // adds the same markings again.
                                    frameBeamFaceMarkings = frameBeam.AdditionalCachedProperties["Markings"] as List<MarkingInfo>;
                                    if (frameBeamFaceMarkings == null)
                                        frameBeamFaceMarkings = new List<MarkingInfo>();
                                }

                                frameBeamFaceMarkings.AddRange(markings);

                                frameBeam.AdditionalCachedProperties["Markings"] = frameBeamFaceMarkings;

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }

    }
}
