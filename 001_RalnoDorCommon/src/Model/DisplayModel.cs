namespace RalnoDor.Common.Model
{
    /// <summary>
    /// A value with the text a list shows for it.
    /// </summary>
    public class DisplayModel<T>
    {
        public DisplayModel(string displayName, T value)
        {
            DisplayName = displayName;
            Value = value;
        }

        public string DisplayName { get; }

        public T Value { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
