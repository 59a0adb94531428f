namespace RalnoDor.Global
{
    /// <summary>
    /// How a form was left: confirmed, or confirmed for a connection with a small flexible part.
    /// </summary>
    public enum FormExitCodes
    {
        OK,
        WithSmallFlex
    }
}
