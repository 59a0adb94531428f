using System;

namespace RalnoDor.CommonControls.HelperClasses
{
    /// <summary>
    /// The text shown for an enum member: the UI text of a key, with the English text where the key has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedAttribute : Attribute
    {
        public LocalizedAttribute(string key, string defaultText)
        {
            Key = key;
            DefaultText = defaultText;
        }

        public string Key { get; }

        public string DefaultText { get; }
    }
}
