using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Ac.Mui;

namespace RalnoDor.Revit.Extentions.Common.Forms
{
    /// <summary>
    /// Shows a table in a grid, with a message above it, for the user to choose rows and confirm with OK.
    /// </summary>
    public class FormShowData : Form
    {
        public readonly DataGridView dataGrid = new DataGridView() { Location = new Point(12, 36), Size = new Size(360, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };

        public readonly Label _msg = new Label() { Location = new Point(12, 10), AutoSize = true };

        private readonly bool[] _columnsVisible;
        private readonly int[] _columnsWidth;
        private readonly string[] _columnsHeader;

        /// <summary>
        /// The columns take, in their order, the visibility, width and header given for them; a column past the end of
        /// a list keeps its own.
        /// </summary>
        public FormShowData(DataView data, string caption, DataGridViewSelectionMode selectionMode, bool[] columnsVisible, int[] columnsWidth, string[] columnsHeader)
        {
            var buttonOk = new Button() { Text = "OK", Location = new Point(216, 346), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var buttonCancel = new Button() { Text = "Cancel", Location = new Point(297, 346), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            _columnsVisible = columnsVisible;
            _columnsWidth = columnsWidth;
            _columnsHeader = columnsHeader;
            Text = caption;
            ClientSize = new Size(384, 380);
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { _msg, dataGrid, buttonOk, buttonCancel });
            dataGrid.SelectionMode = selectionMode;
            dataGrid.DataSource = data;
            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
        }

        /// <summary>
        /// Raised for a double click on a cell, with the grid as the sender.
        /// </summary>
        public event DataGridViewCellEventHandler ShowDataCellDoubleClick
        {
            add => dataGrid.CellDoubleClick += value;
            remove => dataGrid.CellDoubleClick -= value;
        }

        /// <summary>
        /// Raised when the selection changes, after the message tells it.
        /// </summary>
        public event EventHandler SetStatisticsEvent;

        /// <summary>
        /// Whether the message tells how many rows are selected; off, it keeps the text it is given.
        /// </summary>
        public bool ShowSelectionExplanation { get; set; } = true;

        protected override void OnLoad(EventArgs e)
        {
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                int i = column.Index;
                column.Visible = i < _columnsVisible.Length ? _columnsVisible[i] : column.Visible;
                column.Width = i < _columnsWidth.Length ? _columnsWidth[i] : column.Width;
                column.HeaderText = i < _columnsHeader.Length ? _columnsHeader[i] : column.HeaderText;
            }
            base.OnLoad(e);
        }

        private void DataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (ShowSelectionExplanation)
            {
                _msg.Text = Localization.GetString("messageSelectedRows", new[] { dataGrid.SelectedRows.Count.ToString(), dataGrid.Rows.Count.ToString() });
            }
            SetStatisticsEvent?.Invoke(this, e);
        }
    }
}
