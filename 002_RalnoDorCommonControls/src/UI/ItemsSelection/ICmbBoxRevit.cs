/*
 * Exposes a settable ComboBoxRevitVM that serves as a data context.
 */
namespace RalnoDor.CommonControls.UI.ItemsSelection
{
    public interface ICmbBoxRevit
    {
        ComboBoxRevitVM ComboBoxRevitVMDataContext { get; set; }
    }
}
