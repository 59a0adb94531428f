using System.Windows.Forms;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// Names of files the user gives.
    /// </summary>
    public static class FileNameUtils
    {
        private static readonly char[] _folderSeparators = { '\\', '/' };

        /// <summary>
        /// Whether the text can name a file in a folder: not blank, and without characters a file name may not hold
        /// nor folder separators. With showMessage, an invalid name is told to the user.
        /// </summary>
        public static bool IsFileNameValid(string fileName, bool showMessage)
        {
            var valid = !string.IsNullOrWhiteSpace(fileName) && StringUtils.PrepareFileName(fileName) == fileName && fileName.IndexOfAny(_folderSeparators) < 0;
            if (!valid && showMessage)
            {
                MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageFileNameNotValid"), fileName), Ac.Mui.Localization.GetString("captionFileName"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return valid;
        }

        /// <summary>
        /// The text made a valid file name: each character a file name may not hold, folder separators among them,
        /// becomes '_'.
        /// </summary>
        public static string FixFileNameValid(string fileName)
        {
            return StringUtils.PrepareFileName(fileName).Replace(_folderSeparators[0], '_').Replace(_folderSeparators[1], '_');
        }
    }
}
