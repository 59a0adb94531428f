namespace RalnoDor.GeometryAnalyzer.Enums
{
    public enum CutType
    {
        /// <summary>
        /// Can not determine
        /// </summary>
        Undifiend = 0,
        /// <summary>
        /// The same as Undifiend.
        /// </summary>
        None = Undifiend,
        /// <summary>
        /// Cut on the beam starting end. It can be free form the side or by the top
        /// </summary>
        StartCut = 1,
        /// <summary>
        /// Cut on the beam ending end. It can be free form the side or by the top
        /// </summary>
        EndCut = 2,
        /// <summary>
        /// Cut on the beam body it is either 
        /// |->|--->|--->|
        /// </summary>
        Cut = 3,
        /// <summary>
        /// Slantwise cut
        /// </summary>
        SlantwiseCut = 4,
        ArcCut = 5,

        RoundHole = 6,
        RectangularHole = 7,
        RoundOpening = 8,
        RectangularOpening = 9,
        SeatCut = 10,
        Housing = 11,
        BirdsMouth = 12,
        Mortise = 13,
        MortiseRadius = 14,
        TextMarking = 15,
        AlongSideCut = 16,

        ValleyRafterBirdsmouth = 17,
        HipRafterBirdsmouth = 18,
        /// <summary>
        /// Actually it's a mix of 
        /// |->|--->|--->| 
        /// |>>|[>>]|<<<|
        /// cut and arc cut. It is bothways denotation of countercyrcled radial cut
        /// </summary>
        VCut = 19,
        DovetailTenon = 20,
        DovetailMortiseTenon = 21,
        DovetailMortise = 22,
        DovetailRectangleMortise = 23,
        DovetailRectangleTenon = 24,

        RoundedTenon = 25,
        RoundedTenonByTenonMortise = 26,
        RoundedTenonMortise = 27,
        //See IFC exports
        ProfileArchCotour = 28,
        DrillByDetail = 29,
        ProfileOpening = 30,
        EndRectCutout = 31,
        EndSlotCutout = 32,
        SlotByDetail = 33,

        DovetailMortiseOnSideByDetail = 34,
        DovetailMortiseAlongSideByDetail = 35,
        DovetailMortiseFrontAlongSideByDetail = 36,

        FreeContourCut = 37,
        LongitudinalCut = 38,
        RidgeOrValleyCut = 39,
        HousingByDetail = 40,
        LapByDetail = 41,
        ShoulderLapByDetail = 42,
        MortiseShoulder = 43,
        BlockHouseHalfLapBTL = 44,
        BlockHouseHalfLapBTLByDetail = 45,
        PocketBTL = 46,
        LongitudinalRipCut = 47,
        NailingLine = 48,
        ProfileCotour = 49,
        BraceShoulder = 50,
        SimpleScarf = 51
    }


}
