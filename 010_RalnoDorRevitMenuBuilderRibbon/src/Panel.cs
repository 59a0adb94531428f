using System.Collections.Generic;

namespace RalnoDor.Revit.MenuBuilder
{
    /// <summary>
    /// The items of one ribbon panel: drop-down buttons, commands and separators.
    /// </summary>
    public class Panel
    {
        public Panel(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public IList<object> Items { get; } = new List<object>();
    }
}
