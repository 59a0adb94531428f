/*
 * Reports whether an XML validation succeeded or failed.
 */
namespace RalnoDor.Utilities.XMLUtils
{
    public enum ValidationResult
    {
        Success,
        Failed
    }
}
