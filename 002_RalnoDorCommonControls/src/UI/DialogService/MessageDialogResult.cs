/*
 * Lists the answers a message dialog can return. Each value is tagged through the Localized
 * attribute with a resource key and a caption text.
 */
using RalnoDor.CommonControls.HelperClasses;

namespace RalnoDor.CommonControls.UI.DialogService
{
    public enum MessageDialogResult
    {
        [Localized("globalCaptionYes", "Yes")]
        Yes,

        [Localized("globalCaptionNo", "No")]
        No,

        [Localized("buttonOK", "OK")]
        OK,

        [Localized("buttonCancel", "Cancel")]
        Cancel,

        [Localized("buttonIgnore", "Ignore")]
        Ignore,

        [Localized("buttonSkip", "Skip")]
        Skip,

        [Localized("buttonApplyToAll", "Apply to All")]
        ApplyToAll
    }
}
