/*
 * Reports whether a read in the XML utilities succeeded or failed.
 */
namespace RalnoDor.Utilities.XMLUtils
{
    public enum ReadResult
    {
        Success,
        Failed
    }
}
