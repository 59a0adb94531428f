using RalnoDor.Revit.WPFStyles.Base;

namespace RalnoDor.CommonControls.UI.ItemsSelection
{
    /// <summary>
    /// The data of a combo box of Revit items, given to the view that implements ICmbBoxRevit. No file of the tree
    /// reads a member of it, so it has none of its own.
    /// </summary>
    public class ComboBoxRevitVM : ViewModelBase
    {
    }
}
