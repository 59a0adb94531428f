/*
 * Builds the cut-recognition pipeline for BTLX machine output: a ChainedCutsParser whose
 * ParserRules is one long linked list of ChainedParser nodes. Each node pairs a predicate over a
 * beam and a cut description with the parser for that kind of cut. The list starts with start and
 * end cuts. It continues with nodes that test the cutting Revit element and the cut type, then
 * nodes that judge the cut from its faces through CutsRecognizeUtils checks, and ends in a
 * VoidParser. Each call builds a new set of parser objects; the document container and machine
 * type passed in are the only objects two returned parsers share.
 */
using RalnoDor.ElementExtentions;
using RalnoDor.ElementExtentions.StorageClasses.CNC.DataClasses;
using RalnoDor.ElementExtentions.StorageClasses.CommonSetting;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.AlongSideCutParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ArcCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BirdMouths;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BirdMouths.HipValleyBirdMouth;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BirdMouths.RoofBirdMouth;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BlockHouseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CircleCuts.Connector;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CuttingAxe;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.DovtailCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.FrontSlotCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.LogCircProfiler;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts.CltPanelsConnectionDovetailMortises;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseShoulderCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.PanelsConnectionCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.PanelsConnectionCuts.PanelsConnectionDovetailTenons;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.PanelsConnectionCuts.PanelsConnectionHalfLaps;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ProfileCutParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts.ByDetails;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RipCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts.BTL;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ShoulderCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SimpleScarfCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SlotCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;


namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.MachineCutsParsers
{
    /// <summary>
    /// Static factory with no fields; its methods only assemble and return parser chains.
    /// </summary>
    public static class BTLXCutsParser
    {
        /// <summary>
        /// Builds and returns the full BTLX chain. The document container is handed to every parser
        /// constructor that takes it, and the machine type reaches only the
        /// FrontSlotCutParserByHousingOnEndDetail inside the detail-based housing node. Neither
        /// argument is checked for null here. For example, a cut whose Type is StartCut or EndCut
        /// satisfies the first node's predicate, which pairs it with CleanCutParserBTL. A housing
        /// element is paired with the first HousingCutParserBTL, whose constructor receives the
        /// detail housing parser and that front-slot parser.
        /// </summary>
        public static IChainedCutsParser CreateBTLXCutsParser(DocumentContainer docH, CncType btlMachine)
        {
            // Held through the interface, so callers see only IChainedCutsParser. The concrete
            // ChainedCutsParser receives the whole rule list through the ParserRules assignment
            // below.
            IChainedCutsParser parser = new ChainedCutsParser();
            // Nodes are linked in the order written, so moving one changes its place relative to
            // nodes whose predicates overlap. Detail nodes first test cutInfo?.CuttingElement !=
            // null, which also covers a null cutInfo; the `as FamilyInstance` casts pass null for
            // elements that are not family instances. CutType.RoundedTenonMortise appears in two
            // nodes, told apart by IsRoundedTenon versus IsMortiseElement.
            // IsPosibleLapOrBirdCutTypeByFaces guards both the BirdMouthCutBTLx node and the
            // seat-cut node using CenterFaceByPerpendcularFace. The predicate of the
            // several-simple-seat-cuts node returns true for any beam and cut.
            parser.ParserRules = new ChainedParser
            {
                Predicate = (x, y) => y.Type == CutType.StartCut || y.Type == CutType.EndCut,
                CutParser = new CleanCutParserBTL(),

                #region Simple cuts that I got from LogDistributor

                #region Longitual Rip
                Next = new ChainedParser
                {
                    Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.LongitudinalRipCut && LongitudinalRipCutBtlParser.IsLongitudinalRipCutElement(cutInfo?.CuttingElement)),
                    CutParser = new LongitudinalRipCutBtlParser(docH),
                    #endregion

                    #region SimpleScarflBTL
                    Next = new ChainedParser
                    {
                        Predicate = (beamM, cutInfo) => cutInfo?.CuttingElement != null && cutInfo.Type == CutType.SimpleScarf && SimpleScarfByDetailBtl.IsSimpleScarfByDetail(cutInfo?.CuttingElement as FamilyInstance),
                        CutParser = new SimpleScarfByDetailBtl(),
                        #endregion

                        #region BlockHouseHalfLap
                        Next = new ChainedParser
                        {
                            Predicate = (beamM, cutInfo) => cutInfo?.CuttingElement != null && cutInfo.Type == CutType.BlockHouseHalfLapBTLByDetail && BlockHouseHalfLapBTL.IsBlockHouseHalfLapElement(cutInfo?.CuttingElement),
                            CutParser = new BlockHouseHalfLapBTLByDetailParser(),
                            #endregion

                            #region archCutExtSpecific
                            Next = new ChainedParser
                            {
                                Predicate = (beamM, cutInfo) => ArcCutByDetailParser.IsPossibleArcCutByDetail(beamM, cutInfo),
                                CutParser = new ArcCutByDetailParser(),
                                #endregion

                                #region Housing cut
                                Next = new ChainedParser()
                                {
                                    Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && HousingCutByDetailParser.IsHousingElement(cutInfo?.CuttingElement as FamilyInstance)),
                                    CutParser = new HousingCutParserBTL(new HousingCutByDetailParser(), new FrontSlotCutParserByHousingOnEndDetail(docH,btlMachine)),
                                    #endregion

                                    #region Lap cut
                                    Next = new ChainedParser
                                    {
                                        Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && SeatCutByDetailParser.IsLapElement(cutInfo?.CuttingElement as FamilyInstance)),
                                        CutParser = new SeatCutParserByDetailBTL(new SeatCutByDetailParser()),
                                        #endregion

                                        #region ShoulderLap cut
                                        Next = new ChainedParser
                                        {
                                            Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && ShoulderSeatCutByDetailParser.IsShoulderLapElement(cutInfo?.CuttingElement as FamilyInstance)),
                                            CutParser = new ShoulderSeatCutParserByDetailBTL(docH),
                                            #endregion

                                            #region Mortise Shoulder cut
                                            Next = new ChainedParser
                                            {
                                                Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && MortiseShoulderCutByDetailParser.IsMortiseShoulderElement(cutInfo?.CuttingElement as FamilyInstance)),
                                                CutParser = new MortiseShoulderCutByDetailParserBTL(docH),
                                                #endregion

                                                #region ProfileContour cut
                                                Next = new ChainedParser
                                                {
                                                    Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && ProfileContourByDetailCutParserHundeger.IsProfileContourByDetail(cutInfo?.CuttingElement as FamilyInstance)),
                                                    CutParser = new ProfileContourByDetailCutParserHundeger(),
                                                    #endregion

                                                    #region MortiseByTenonCut
                                                    Next = new ChainedParser()
                                                    {
                                                        Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.RoundedTenonMortise && TenonByDetailCutParser.IsRoundedTenon(cutInfo?.CuttingElement as FamilyInstance)),
                                                        CutParser = new MortiseCutParserBTL(new MortiseByTenonDetailCutParser(new DrillCutByDetailParser())),
                                                        #endregion

                                                        #region TenonByMortise
                                                        Next = new ChainedParser()
                                                        {
                                                            Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.RoundedTenonByTenonMortise && MortiseByMortiseDetailCutParser.IsMortiseElement(cutInfo?.CuttingElement as FamilyInstance)),
                                                            CutParser = new TenonByMortiseDetailCutParserBTL(docH,new TenonByDetailCutParserBTL(docH, new TenonByMortiseDetailCutParser(new DrillCutByDetailParser())), new DrillCutByDetailParser()),
                                                            #endregion

                                                            #region Tenon cut
                                                            Next = new ChainedParser
                                                            {
                                                                Predicate = (beamM, cutInfo) => TenonByDetailCutParser.IsPossibleRoundedTenonCuts(beamM, cutInfo),
                                                                CutParser = new TenonByDetailCutParserBTL(docH, new TenonByDetailCutParser(new DrillCutByDetailParser())),
                                                                #endregion

                                                                #region MortiseCut
                                                                Next = new ChainedParser()
                                                                {
                                                                    Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.RoundedTenonMortise && MortiseByMortiseDetailCutParser.IsMortiseElement(cutInfo?.CuttingElement as FamilyInstance)),
                                                                    CutParser = new MortiseCutParserBTL(new MortiseByMortiseDetailCutParser(new DrillCutByDetailParser())),
                                                                    #endregion

                                                                    #region DrillByDetail
                                                                    Next = new ChainedParser
                                                                    {
                                                                        Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.DrillByDetail && DrillCutByDetailParser.IsDrillElement(cutInfo?.CuttingElement as FamilyInstance)),
                                                                        CutParser = new DrillCutByDetailParser(),
                                                                        #endregion

                                                                        #region SlotByDetail
                                                                        Next = new ChainedParser
                                                                        {
                                                                            Predicate = (part, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.SlotByDetail && SlotCutParserByDetail.IsSlotCutElement(cutInfo?.CuttingElement)),
                                                                            CutParser = new SlotCutParserByDetail(docH, false),
                                                                            #endregion

                                                                            #region DovetailMortiseOnSideByDetail
                                                                            Next = new ChainedParser
                                                                            {
                                                                                Predicate = (part, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.DovetailMortiseOnSideByDetail && DovetailMortiseOnSideByDetailCutParser.IsDovetailMortiseOnSideCutElement(cutInfo?.CuttingElement)),
                                                                                CutParser = new DovetailMortiseOnSideByDetailCutParser(docH),
                                                                                #endregion

                                                                                #region DovetailMortiseAlongSideByDetail
                                                                                Next = new ChainedParser
                                                                                {
                                                                                    Predicate = (part, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.DovetailMortiseAlongSideByDetail && DovetailMortiseAlongSideByDetailCutParser.IsDovetailMortiseAlongSideCutElement(cutInfo?.CuttingElement)),
                                                                                    CutParser = new DovetailMortiseAlongSideByDetailCutParser(docH),
                                                                                    #endregion

                                                                                    #region TenonFromDovetailMortise
                                                                                    Next = new ChainedParser()
                                                                                    {
                                                                                        Predicate = (beamM, cutInfo) => (TenonFromDovetailMortiseDetailParser.IsPossibleDovtailMortiseTenonCuts(beamM, cutInfo)),
                                                                                        CutParser = new TenonFromDovetailMortiseDetailParser(),
                                                                                        #endregion

                                                                                        #region DovetailMortiseCut
                                                                                        Next = new ChainedParser()
                                                                                        {
                                                                                            Predicate = (beamM, cutInfo) => (DovtailMortiseByDetailCutParser.IsPossibleDovtailMortiseCuts(beamM, cutInfo)),
                                                                                            CutParser = new DovtailMortiseByDetailCutParserBTL(docH),
                                                                                            #endregion

                                                                                            #region DovetailRectangleMortise
                                                                                            Next = new ChainedParser()
                                                                                            {
                                                                                                Predicate = (beamM, cutInfo) => (cutInfo?.CuttingElement != null && cutInfo.Type == CutType.DovetailRectangleMortise && DovtailRectangleMortiseByDetailCutParser.IsDovtailRectangleMortiseElement(cutInfo?.CuttingElement as FamilyInstance)),
                                                                                                CutParser = new DovtailMortiseByDetailCutParserBTL(docH),
                                                                                                #endregion

                                                                                                #region Simple cuts by faces from AlongSideCutParser

                                                                                                #region AlongSideCutParser
                                                                                                Next = new ChainedParser
                                                                                                {
                                                                                                    Predicate = (x, y) => y.Type == CutType.AlongSideCut,
                                                                                                    CutParser = new AlongSideCutParser(),
                                                                                                    #endregion

                                                                                                    #region DrillCutByCylyndricalFacesParser
                                                                                                    Next = new ChainedParser
                                                                                                    {
                                                                                                        Predicate = (x, y) => y.Type == CutType.RoundHole,
                                                                                                        CutParser = new DrillCutByCylindricalFacesInfoParser(),
                                                                                                        #endregion

                                                                                                        #region RectHoleCutParser
                                                                                                        Next = new ChainedParser
                                                                                                        {
                                                                                                            Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleRoundOpening(beamPart, cutFace),
                                                                                                            CutParser = new RoundCutParserGeneral(),

                                                                                                            Next = new ChainedParser
                                                                                                            {
                                                                                                                Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleRectangularOpening(beamPart, cutFace),
                                                                                                                CutParser = new RectHoleCutParserBTL(),
                                                                                                                #endregion

                                                                                                                #region HousingCutParser
                                                                                                                Next = new ChainedParser
                                                                                                                {
                                                                                                                    Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleHousingCutTypeByFaces(beamPart, cutFace),
                                                                                                                    CutParser = new HousingCutParserBTL(null, null),
                                                                                                                    #endregion

                                                                                                                    #region SlotCutParser
                                                                                                                    Next = new ChainedParser
                                                                                                                    {
                                                                                                                        Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleRotatedAndBeveldFrontSlotOnEndCutTypeByFaces(beamPart, cutFace),
                                                                                                                        CutParser = new FrontSlotBTLCutParser(docH, new SlotBoundingProvider(docH)),
                                                                                                                        #endregion

                                                                                                                        #region MortiseCutParser
                                                                                                                        Next = new ChainedParser
                                                                                                                        {
                                                                                                                            Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleMortise(beamPart, cutFace),
                                                                                                                            CutParser = new MortiseCutParserBTL(new GeneralMortiseCutParser()),
                                                                                                                            #endregion

                                                                                                                            #region VCutParser
                                                                                                                            Next = new ChainedParser
                                                                                                                            {
                                                                                                                                Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPossibleVEndCut(beamPart, cutFace),
                                                                                                                                CutParser = new VCutParserFrontBackBTLX(),
                                                                                                                                #endregion

                                                                                                                                #region HipValleyBirdMouthCutParser
                                                                                                                                Next = new ChainedParser()
                                                                                                                                {
                                                                                                                                    Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPossibleOneSidedBirdMouthHipValleyCut(beamPart, cutFace),
                                                                                                                                    CutParser = new HipValleyOneSideBirdMouthCutHundegger(),

                                                                                                                                    Next = new ChainedParser
                                                                                                                                    {
                                                                                                                                        Predicate = (beamPart, cutFace) => HipValleyBirdMouthCutHundegger.BirdMouthHipValleyPossible(beamPart, cutFace),
                                                                                                                                        CutParser = new HipValleyBirdMouthCutHundegger(),
                                                                                                                                        #endregion

                                                                                                                                        #region SeatCutParser
                                                                                                                                        Next = new ChainedParser
                                                                                                                                        {
                                                                                                                                            Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleRotatedSeatCut(beamPart, cutFace),
                                                                                                                                            CutParser = new SeatCutParserBTL(new GeneralSeatCutParser(GeneralSeatCutParser.CenterFaceByGrouping), false),
                                                                                                                                            #endregion

                                                                                                                                            #region CentralBirdMouthHundeggerCutParser
                                                                                                                                            Next = new ChainedParser
                                                                                                                                            {
                                                                                                                                                Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces(beamPart, cutFace),
                                                                                                                                                CutParser = new BirdMouthCutBTLx(),
                                                                                                                                                #endregion

                                                                                                                                                #region WornBirdMouthCutHundeggerParser
                                                                                                                                                Next = new ChainedParser
                                                                                                                                                {
                                                                                                                                                    Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPossibleBirdMouthOnEdge(beamPart, cutFace),
                                                                                                                                                    CutParser = new BirdMouthCutBTLx() { CorrectPosition = false },
                                                                                                                                                    #endregion

                                                                                                                                                    #region CenteredSeatCutParser
                                                                                                                                                    Next = new ChainedParser
                                                                                                                                                    {
                                                                                                                                                        Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPosibleLapOrBirdCutTypeByFaces(beamPart, cutFace),
                                                                                                                                                        CutParser = new SeatCutParserBTL(new GeneralSeatCutParser(GeneralSeatCutParser.CenterFaceByPerpendcularFace), false),
                                                                                                                                                        #endregion

                                                                                                                                                        #region ManySidedBirdMouthCutParser
                                                                                                                                                        Next = new ChainedParser
                                                                                                                                                        {
                                                                                                                                                            Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPossibleTwoBirdCuts(beamPart, cutFace),
                                                                                                                                                            CutParser = new BirdMouthCutBTLx(),

                                                                                                                                                            Next = new ChainedParser
                                                                                                                                                            {
                                                                                                                                                                Predicate = (beamPart, cutFace) => CutsRecognizeUtils.IsPossibleSeveralBirdCuts(beamPart, cutFace),
                                                                                                                                                                CutParser = new BirdMouthCutBTLx(),
                                                                                                                                                                #endregion

                                                                                                                                                                #region SeveralSimpleSeatCutsByOneFace
                                                                                                                                                                Next = new ChainedParser
                                                                                                                                                                {
                                                                                                                                                                    Predicate = (beamM, cutInfo) => true,
                                                                                                                                                                    CutParser = new SeatCutParserBTL(new GeneralSeveralSimpleSeatCutsParser(),false),
                                                                                                                                                                    #endregion
                                                                                                                                                                    #region SeveralSeatCutsByOneFace
                                                                                                                                                                    Next = new ChainedParser
                                                                                                                                                                    {
                                                                                                                                                                        Predicate = (beamM, cutInfo) => GeneralSeatCutByOneFaceParser.IsPossibleSeatCutsByOneFace(beamM, cutInfo),
                                                                                                                                                                        CutParser = new SeatCutParserBTL(new GeneralSeatCutByOneFaceParser(),true){ ProfileContourParser = new ProfileContourCutParser(new AlongSideCutParser())},
                                                                                                                                                                        #endregion

                                                                                                                                                                        #region СombinedHousing
                                                                                                                                                                        Next = new ChainedParser
                                                                                                                                                                        {
                                                                                                                                                                            Predicate = (beamM, cutInfo) => CutsRecognizeUtils.IsPossibleCombinedHousingByOneFace(beamM, cutInfo),

                                                                                                                                                                            CutParser = new HousingCutByOneFaceParserBTL(docH),
                                                                                                                                                                            #endregion
                                                                                                                                                                            #region ProfileLikeCut

                                                                                                                                                                            Next = new ChainedParser
                                                                                                                                                                            {
                                                                                                                                                                                Predicate = (beamM, cutInfo) => CutsRecognizeUtils.IsPosibleProfileForFullLength(beamM, cutInfo),

                                                                                                                                                                                CutParser = new ProfileContourCutParser(new AlongSideCutParser()),
                                                                                                                                                                                #endregion

                                                                                                                                                                                #region EmptyPeaseParser

                                                                                                                                                                                Next = new VoidParser()

                                                                                                                                                                                #endregion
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
                                                                                                        }
                                                                                                    }
                                                                                                }

                                                                                                #endregion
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
                        }
                    }
                }

                #endregion
            };
            // The returned parser owns this newly built tree; nothing here keeps a reference to
            // it, so each caller gets a separate instance.
            return parser;
        }

        /// <summary>
        /// Entry point for sheet elements. It takes the same arguments as the beam factory so it
        /// can forward them unchanged.
        /// </summary>
        public static IChainedCutsParser CreateBTLXCutsParserForSheats(DocumentContainer docH, CncType btlMachine)
        {
            // Delegates with the same arguments, so sheets get exactly the same predicates, node
            // order and parser settings as beams. Any change to CreateBTLXCutsParser therefore
            // also applies to sheets.
            return CreateBTLXCutsParser(docH, btlMachine);
        }
    }
}
