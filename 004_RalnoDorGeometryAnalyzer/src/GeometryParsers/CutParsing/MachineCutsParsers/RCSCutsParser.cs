/*
 * Builds the cut-recognition setup for this machine: a ChainedCutsParser whose ParserRules is one
 * chain of eighteen nested ChainedParser links. Each link pairs a predicate over the parsed
 * element and cut info with a cut parser, and the chain ends in VoidParser. The nesting fixes the
 * sequence of links. It runs from start and end cuts through dovetails, openings, housings,
 * mortises, V cuts, hip-valley bird mouths and seat and bird-mouth variants, down to a link whose
 * predicate always returns true. Only the dovetail mortise parser receives the document container.
 */
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.AlongSideCutParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BirdMouths;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BirdMouths.HipValleyBirdMouth;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.DovtailCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts.BTL;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Models;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.MachineCutsParsers
{
    /// <summary>
    /// Machines parsers
    /// </summary>
    public static class RCSCutsParser
    {
        /// <summary>
        /// Every call constructs fresh parser objects for every link, so two returned setups share
        /// no parser instances. The caller runs AnalyzeElementForCuts on the result, which hands
        /// each cutout to the head link built below. The last link's predicate accepts any input,
        /// and the VoidParser set as its Next returns an empty list from Calculate.
        /// </summary>
        public static IChainedCutsParser CreateRCSCutsParser(DocumentContainer docH)
        {
            // Cuts stays null on this object until its first analysis call.
            ChainedCutsParser chainedCutsParser = new ChainedCutsParser();

            // Several parsers recur with different settings. BirdMouthCutBTLx serves four links,
            // one of them with CorrectPosition set to false. SeatCutParserBTL serves three links,
            // always with false as its second argument, and wraps a different parser in each.
            // Those are GeneralSeatCutParser with CenterFaceByGrouping, GeneralSeatCutParser with
            // CenterFaceByPerpendcularFace, and GeneralSeveralSimpleSeatCutsParser.
            // IsPosibleLapOrBirdCutTypeByFaces guards two links: first with a bird-mouth parser,
            // later with the perpendicular-face seat parser, so the same test is paired with
            // different parsers by position. The start/end and along-side links test CutInfo.Type
            // directly; the others use static recognizers.
            chainedCutsParser.ParserRules = new ChainedParser()
            {
                Predicate = (beamM, cutInfo) => { return cutInfo.Type == CutType.StartCut || cutInfo.Type == CutType.EndCut; },
                CutParser = new CleanCutParserRCS(),
                Next = new ChainedParser()
                {
                    Predicate = TenonFromDovetailMortiseDetailParser.IsPossibleDovtailMortiseTenonCuts,
                    CutParser = new TenonFromDovetailMortiseDetailParser(),
                    Next = new ChainedParser()
                    {
                        Predicate = DovtailMortiseByDetailCutParser.IsPossibleDovtailMortiseCuts,
                        CutParser = new DovtailMortiseByDetailCutParser(docH),
                        Next = new ChainedParser()
                        {
                            Predicate = (beamM, cutInfo) => { return cutInfo.Type == CutType.AlongSideCut; },
                            CutParser = new AlongSideCutParser(),
                            Next = new ChainedParser()
                            {
                                Predicate = CutsRecognizeUtils.IsPosibleRoundOpening,
                                CutParser = new RoundCutParserGeneral(),
                                Next = new ChainedParser()
                                {
                                    Predicate = CutsRecognizeUtils.IsPosibleRectangularOpening,
                                    CutParser = new RectHoleCutParserBTL(),
                                    Next = new ChainedParser()
                                    {
                                        Predicate = CutsRecognizeUtils.IsPosibleHousingCutTypeByFaces,
                                        CutParser = new HousingCutParserBTL(null, null),
                                        Next = new ChainedParser()
                                        {
                                            Predicate = CutsRecognizeUtils.IsPosibleMortise,
                                            CutParser = new MortiseCutParserBTL(new GeneralMortiseCutParser()),
                                            Next = new ChainedParser()
                                            {
                                                Predicate = CutsRecognizeUtils.IsPossibleVEndCut,
                                                CutParser = new VCutParserFrontBackBTLX(),
                                                Next = new ChainedParser()
                                                {
                                                    Predicate = CutsRecognizeUtils.IsPossibleOneSidedBirdMouthHipValleyCut,//I shape case, L case is below
                                                    CutParser = new HipValleyOneSideBirdMouthCutHundegger(),
                                                    Next = new ChainedParser()
                                                    {
                                                        Predicate = HipValleyBirdMouthCutHundegger.BirdMouthHipValleyPossible,//L shape case, I case is above
                                                        CutParser = new HipValleyBirdMouthCutHundegger(),
                                                        Next = new ChainedParser()
                                                        {
                                                            Predicate = CutsRecognizeUtils.IsPosibleRotatedSeatCut,//After Hip Valley Cut type
                                                            CutParser = new SeatCutParserBTL(new GeneralSeatCutParser(GeneralSeatCutParser.CenterFaceByGrouping), false),
                                                            Next = new ChainedParser()
                                                            {
                                                                Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                                CutParser = new BirdMouthCutBTLx(),
                                                                Next = new ChainedParser()
                                                                {
                                                                    Predicate = CutsRecognizeUtils.IsPossibleBirdMouthOnEdge,//Hight of the face is zero
                                                                    CutParser = new BirdMouthCutBTLx() { CorrectPosition = false },
                                                                    Next = new ChainedParser()
                                                                    {
                                                                        Predicate = CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces,
                                                                        CutParser = new SeatCutParserBTL(new GeneralSeatCutParser(GeneralSeatCutParser.CenterFaceByPerpendcularFace), false),
                                                                        Next = new ChainedParser()
                                                                        {
                                                                            Predicate = CutsRecognizeUtils.IsPossibleTwoBirdCuts,//Two Bird cuts on opennings for example
                                                                            CutParser = new BirdMouthCutBTLx(),
                                                                            Next = new ChainedParser()//must go after IsPossibleTwoBirdCuts
                                                                            {
                                                                                Predicate = CutsRecognizeUtils.IsPossibleSeveralBirdCuts,
                                                                                CutParser = new BirdMouthCutBTLx(),
                                                                                Next = new ChainedParser()
                                                                                {//ELSE - empty condition for last parser - GeneralSeveralSimpleSeatCutsParser use as else ending parser
                                                                                    Predicate = (beamM, cutInfo) => { return true; },
                                                                                    CutParser = new SeatCutParserBTL(new GeneralSeveralSimpleSeatCutsParser(), false),
                                                                                    Next = new VoidParser(),
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            };

            // Positions in the layout that the inline notes rely on: dovetail tenon comes before
            // dovetail mortise, round openings before rectangular ones, the I-shaped hip-valley
            // test before the L-shaped one, and the two-bird-cut test directly above the
            // several-bird-cut test. The result is returned through the IChainedCutsParser
            // interface, and its ParserRules setter stays public, so a caller can still swap the
            // chain.
            return chainedCutsParser;
        }

    }
}
