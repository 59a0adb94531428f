using System;
using System.Drawing;
using System.Windows.Forms;
using Ac.Mui;

namespace RalnoDor.Revit.NetworkLicense.Forms
{
    /// <summary>
    /// Asks for the folder that holds the general licence: typed in, or picked with the folder browser.
    /// </summary>
    public class LicenseLocationForm : Form
    {
        private readonly TextBox textBoxFolder = new TextBox() { Name = "textBoxFolder", Location = new Point(12, 32), Width = 360 };

        public LicenseLocationForm(string folder)
        {
            var buttonBrowse = new Button() { Name = "buttonBrowse", Text = "...", Location = new Point(378, 30), Width = 30 };
            var buttonOk = new Button() { Name = "buttonOk", Text = "OK", Location = new Point(252, 66), DialogResult = DialogResult.OK };
            var buttonCancel = new Button() { Name = "buttonCancel", Text = "Cancel", Location = new Point(333, 66), DialogResult = DialogResult.Cancel };
            // The only handler: OK and Cancel close the form through their DialogResult.
            buttonBrowse.Click += ButtonBrowse_Click;

            Text = Localization.GetString("CommandLicenseFileLocation");
            ClientSize = new Size(420, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            // The text box starts with the folder passed in, so OK without changes returns it
            // trimmed.
            textBoxFolder.Text = folder;
            Controls.AddRange(new Control[] { new Label() { Text = Localization.GetString("labelLicenceFolder"), Location = new Point(12, 10), AutoSize = true }, textBoxFolder, buttonBrowse, buttonOk, buttonCancel });
        }

        /// <summary>
        /// Shows the form; returns the folder given, or an empty string when the user cancels.
        /// </summary>
        public static string PromptForLicenceFolder(string folder)
        {
            using (var form = new LicenseLocationForm(folder))
            {
                // Read inside the using, before the form is disposed; an OK with a blank box also
                // gives an empty string, as cancel does.
                return form.ShowDialog() == DialogResult.OK ? form.textBoxFolder.Text.Trim() : string.Empty;
            }
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            // The browser opens at the folder typed so far; the text is replaced only when the
            // user confirms a pick.
            using (var dialog = new FolderBrowserDialog() { SelectedPath = textBoxFolder.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    textBoxFolder.Text = dialog.SelectedPath;
            }
        }
    }
}
