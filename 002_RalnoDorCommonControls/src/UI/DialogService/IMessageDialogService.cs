/*
 * Declares message dialogs, one for each button set, that take a title and text and return a
 * MessageDialogResult. The defaultResult parameter defaults to Yes for the Yes variants, Cancel
 * for Ok-Cancel and Skip-Ignore-Cancel, and OK for the single OK dialog.
 */
namespace RalnoDor.CommonControls.UI.DialogService
{
    public interface IMessageDialogService
    {
        MessageDialogResult ShowYesNoDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.Yes);
        MessageDialogResult ShowYesNoCancelDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.Yes);
        MessageDialogResult ShowOkCancelDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.Cancel);
        MessageDialogResult ShowOkDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.OK);
        MessageDialogResult ShowSkipIgnoreCancelDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.Cancel);
        MessageDialogResult ShowYesAppyToAllNoDialog(string title, string text, MessageDialogResult defaultResult = MessageDialogResult.Yes);
    }
}
