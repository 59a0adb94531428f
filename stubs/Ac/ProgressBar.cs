// Stand-in of the maker's progress window (Ac.ProgressBar): its state, kept for the window that shows it.
namespace Ac.ProgressBar
{
    public static class Progress
    {
        public static bool CancelButtonVisible { get; private set; } = true;

        public static void HideCancelButton()
        {
            CancelButtonVisible = false;
        }
    }
}
