namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    public enum TenonShape
    {

        Undifiend,
        /// <summary>
        /// Most likely round, Frames
        /// </summary>
        Round,
        /// <summary>
        /// Actually at revit it determinets by merely is that a round curve or not; 
        /// But actually it should be more then one radius and flat parts of contour
        /// </summary>
        Rounded,
        //used by revit dovetail
        CornerRadius,
        /// <summary>
        /// And, actually, at revit it is determined by the inverse of 'rounded', i.e Line
        /// </summary>
        Square
    }
}
