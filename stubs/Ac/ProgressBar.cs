// Stand-in of the maker's progress window (Ac.ProgressBar): its state, kept for the window that shows it.
namespace Ac.ProgressBar
{
    public static class Progress
    {
        public static bool CancelButtonVisible { get; private set; } = true;

        public static bool IsShown { get; private set; }

        public static string Title { get; private set; }

        public static string Status { get; private set; }

        public static int Steps { get; private set; }

        public static int Step { get; private set; }

        /// <summary>
        /// Whether the bar runs without steps (a marquee) instead of counting them.
        /// </summary>
        public static bool IsMarquee { get; private set; }

        public static void HideCancelButton()
        {
            CancelButtonVisible = false;
        }

        public static void Show(string title, bool showCancelButton)
        {
            Title = title;
            CancelButtonVisible = showCancelButton;
            IsShown = true;
        }

        /// <summary>
        /// Shows the window again with its title.
        /// </summary>
        public static void Show(bool showCancelButton)
        {
            Show(Title, showCancelButton);
        }

        public static void ProgressInit(int steps)
        {
            Steps = steps;
            Step = 0;
            IsMarquee = false;
        }

        public static void SetStatus(string status)
        {
            Status = status;
        }

        public static void ProgressNext()
        {
            Step++;
        }

        public static void ProgressMargue()
        {
            IsMarquee = true;
        }

        public static void Hide(bool close = false)
        {
            IsShown = false;
        }
    }
}
