namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Which faces of a host's layers are meant: none in particular, the top ones or the bottom ones.
    /// </summary>
    public enum LayerType
    {
        Undifiend,
        Top,
        Bottom
    }
}
