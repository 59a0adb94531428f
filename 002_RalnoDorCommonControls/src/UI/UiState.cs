/*
 * Marks whether the UI is idle or busy.
 */
namespace RalnoDor.CommonControls.UI
{
    public enum UiState
    {
        None,
        Busy
    }
}
