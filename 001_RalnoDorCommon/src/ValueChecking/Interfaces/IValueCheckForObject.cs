namespace RalnoDor.Common.ValueChecking.Interfaces
{
    /// <summary>
    /// Checks a value typed by the user; CheckMessage tells why a value failed.
    /// </summary>
    public interface IValueCheckForObject
    {
        string CheckMessage { get; set; }

        bool CheckValue(object val);
    }
}
