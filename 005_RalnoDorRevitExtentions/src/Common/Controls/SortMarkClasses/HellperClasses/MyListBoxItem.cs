namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.HellperClasses
{
    /// <summary>
    /// An item of a list or combo box: the object and the text shown; two items are the same when their objects are.
    /// </summary>
    public class MyListBoxItem
    {
        private readonly object _value;
        private readonly string _text;

        public MyListBoxItem(object value, string text)
        {
            _value = value;
            _text = text;
        }

        public override bool Equals(object obj)
        {
            return obj is MyListBoxItem item && Equals(item._value, _value);
        }

        public override int GetHashCode()
        {
            return _value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
