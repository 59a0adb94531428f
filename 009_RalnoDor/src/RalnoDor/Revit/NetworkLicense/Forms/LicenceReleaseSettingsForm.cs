using System;
using System.Drawing;
using System.Windows.Forms;
using Ac.Mui;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;

namespace RalnoDor.Revit.NetworkLicense.Forms
{
    /// <summary>
    /// Asks when a held licence seat is given back: after how many minutes without use, and whether on shutdown.
    /// </summary>
    public class LicenceReleaseSettingsForm : Form
    {
        /// <summary>
        /// Minutes from 1 to 1440, one day; a stored value outside this range is clamped when the
        /// form loads.
        /// </summary>
        private readonly NumericUpDown numericUpDownMinutes = new NumericUpDown() { Name = "numericUpDownMinutes", Location = new Point(12, 32), Minimum = 1, Maximum = 1440 };
        private readonly CheckBox checkBoxReleaseOnShutdown = new CheckBox() { Name = "checkBoxReleaseOnShutdown", Location = new Point(12, 62), AutoSize = true };

        public LicenceReleaseSettingsForm(LicenceReleaseSettings settings)
        {
            var buttonOk = new Button() { Name = "buttonOk", Text = "OK", Location = new Point(132, 96), DialogResult = DialogResult.OK };
            var buttonCancel = new Button() { Name = "buttonCancel", Text = "Cancel", Location = new Point(213, 96), DialogResult = DialogResult.Cancel };

            Text = Localization.GetString("CommandLicenseReleaseTime");
            ClientSize = new Size(300, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            // Enter and Esc press OK and Cancel, whose DialogResult closes the dialog.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            // Clamped first because NumericUpDown throws when Value is set outside
            // Minimum..Maximum; e.g. 0 minutes shows as 1 and 3000 as 1440.
            numericUpDownMinutes.Value = Math.Min(Math.Max((decimal)settings.ReleaseAfterInactivity.TotalMinutes, numericUpDownMinutes.Minimum), numericUpDownMinutes.Maximum);
            checkBoxReleaseOnShutdown.Text = Localization.GetString("labelReleaseOnShutdown");
            checkBoxReleaseOnShutdown.Checked = settings.ReleaseOnShutdown;
            Controls.AddRange(new Control[] { new Label() { Text = Localization.GetString("labelReleaseAfterInactivity"), Location = new Point(12, 10), AutoSize = true }, numericUpDownMinutes, checkBoxReleaseOnShutdown, buttonOk, buttonCancel });
        }

        /// <summary>
        /// Shows the form with the settings; when the user confirms, writes the answers into them and returns true.
        /// </summary>
        public static bool PromptForSettings(LicenceReleaseSettings settings)
        {
            using (var form = new LicenceReleaseSettingsForm(settings))
            {
                // Closing any way other than OK leaves the settings as they were.
                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                // Written only after OK; e.g. 30 in the control becomes an inactivity span of
                // 00:30:00.
                settings.ReleaseAfterInactivity = TimeSpan.FromMinutes((double)form.numericUpDownMinutes.Value);
                settings.ReleaseOnShutdown = form.checkBoxReleaseOnShutdown.Checked;
                return true;
            }
        }
    }
}
