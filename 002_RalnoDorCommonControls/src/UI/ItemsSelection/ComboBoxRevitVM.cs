using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Common.Model;
using RalnoDor.Revit.WPFStyles.Base;

namespace RalnoDor.CommonControls.UI.ItemsSelection
{
    /// <summary>
    /// The data of a combo box of Revit elements: the elements offered, each with its text, and the one chosen.
    /// </summary>
    public class ComboBoxRevitVM : ViewModelBase
    {
        private DisplayModel<Element> _selectedItem;

        public List<DisplayModel<Element>> Items { get; set; } = new List<DisplayModel<Element>>();

        public DisplayModel<Element> SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }
    }
}
