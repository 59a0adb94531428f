using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace RalnoDor.Revit.Extentions.Common.Forms
{
    /// <summary>
    /// Asks for a value typed in, with a choice from a list beside it.
    /// </summary>
    public class FormGetValueComboBox : Form
    {
        public readonly Label labelValue = new Label() { Location = new Point(12, 10), AutoSize = true };

        public readonly ComboBox comboBoxValues = new ComboBox() { Location = new Point(12, 58), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, DropDownStyle = ComboBoxStyle.DropDownList };

        private readonly TextBox textBoxValue = new TextBox() { Name = "textBoxValue", Location = new Point(12, 30), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Type _valueType;

        /// <param name="valueType">The type the value typed must read as.</param>
        public FormGetValueComboBox(string caption, Type valueType)
        {
            var buttonOk = new Button() { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var buttonCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            _valueType = valueType;
            Text = caption;
            ClientSize = new Size(260, 120);
            textBoxValue.Width = comboBoxValues.Width = 236;
            buttonOk.Location = new Point(98, 88);
            buttonCancel.Location = new Point(179, 88);
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            buttonOk.Click += ButtonOk_Click;
            Controls.AddRange(new Control[] { labelValue, textBoxValue, comboBoxValues, buttonOk, buttonCancel });
        }

        /// <summary>
        /// Whether OK is refused while no text is typed.
        /// </summary>
        public bool ForceTextNotNull { get; set; }

        /// <summary>
        /// The text typed, once OK is clicked.
        /// </summary>
        public string ReturnValue { get; private set; }

        /// <summary>
        /// Closes with OK only for a text that reads as the value's type, and is not empty where that is asked for.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            try
            {
                Convert.ChangeType(textBoxValue.Text, _valueType, CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return;
            }
            if (ForceTextNotNull && string.IsNullOrWhiteSpace(textBoxValue.Text))
            {
                return;
            }
            ReturnValue = textBoxValue.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
