/*
 * Lazily builds one PartParser and returns that same instance on every later call. The parser is
 * wired with the document container, the injected callbacks and strategies, and a fixed set of
 * helper parsers created here. The constructor only stores its arguments, so nothing is built
 * until Provide is first called, and the injected collaborators must be usable by then.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.HelperClasses;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.BoundingFaceParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces.CuttingDetailFacesParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers
{
    
    public class PartParserProvider : IProvider<IPartParser>
    {
        DocumentContainer _docH;
        /// <summary>
        /// Cached parser; it is null until the first Provide call and then reused.
        /// </summary>
        IPartParser _partParser;
        System.Action<ValueObjects.BoundingPlanes> _setStartPlaneFunc;
        ICutsPrecollector _initialCutsCollector;
        IChainedCutsParser _chainedCutsParser;
        IPositionVectorsAppliedTransformCalculator _positionVectorsAppliedTransformCalculator;
        /// <summary>
        /// Passed through unchanged as the last PartParser argument.
        /// </summary>
        bool _leftRightPlanesByLeftSidePosition;

        public PartParserProvider
            (
            DocumentContainer docH, 
            System.Action<ValueObjects.BoundingPlanes> setStartPlaneFunc,
            ICutsPrecollector initialCutsCollector,
            IChainedCutsParser chainedCutsParser,
            IPositionVectorsAppliedTransformCalculator positionVectorsAppliedTransformCalculator,
            bool leftRightPlanesByLeftSidePosition)
        {
            _docH = docH;
            _setStartPlaneFunc = setStartPlaneFunc;
            _initialCutsCollector = initialCutsCollector;
            _chainedCutsParser = chainedCutsParser;
            _positionVectorsAppliedTransformCalculator = positionVectorsAppliedTransformCalculator;
            _leftRightPlanesByLeftSidePosition = leftRightPlanesByLeftSidePosition;
        }

        public IPartParser Provide()
        {
            // Only the first call builds the parser, so later calls ignore any change in the
            // collaborators' state and get the same object.
            if (_partParser == null)
            {
                // The helper extractors and parsers are created once here and live as long as the
                // cached parser; the arguments must stay in this order to match the PartParser
                // constructor.
                _partParser = new PartParser
                       (
                       _docH,
                       new JoinedSolidExtractor(),
                       new FaceInfoCollectorWithJoinedFacesCollector(),
                       new BoundingPlanesParser(),
                       new BoundingFacesParserProviderFactory(_docH).Provide(),
                       _setStartPlaneFunc,
                       _initialCutsCollector,
                       _chainedCutsParser,
                       new CuttingDetailFacesParserByDetailDelete(_docH),
                       _positionVectorsAppliedTransformCalculator,
                       _leftRightPlanesByLeftSidePosition
                       );
            }
            return _partParser;
        }
    }
}
