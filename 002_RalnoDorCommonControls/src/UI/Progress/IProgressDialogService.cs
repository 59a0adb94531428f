/*
 * Declares control of a progress dialog. It covers showing and hiding the dialog, optionally with
 * a title or a Windows Forms owner window, and setting its title, status and comment text. It also
 * covers advancing or setting the progress bar, toggling a cancel button, and querying
 * cancellation through WasTerminatedByUser.
 */
using System.Windows.Forms;

namespace RalnoDor.CommonControls.UI.Progress
{
    public interface IProgressDialogService
    {
        bool IsVisible();
        void SetStatus(string text);
        void SetTitle(string title);
        void Show(bool reset);
        void Show(bool reset, IWin32Window parentWindowHandl);
        void Show(string Title, bool reset);
        void Show(string Title, bool reset, IWin32Window parentWindowHandl);
        void Hide();
        void Hide(bool destroy);
        void ProgressInit(int maximum);
        void ProgressMargue();
        void ProgressNext();
        void ProgressValue(int value);
        void HideCancelButton();
        bool WasTerminatedByUser();
        void ShowCancelButton();
        bool IsShown();
        void SetComment(string text);
        void BringToFront();
    }
}
