using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// What is selected in a grid.
    /// </summary>
    public static class DgvUtils
    {
        /// <summary>
        /// Whether the cells are all on one row; false where none is selected.
        /// </summary>
        public static bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection cells)
        {
            return cells.Cast<DataGridViewCell>().Select(x => x.RowIndex).Distinct().Count() == 1;
        }

        /// <summary>
        /// Whether the cells are all in one column; false where none is selected.
        /// </summary>
        public static bool IsSelectedCellsOnSameColumn(DataGridViewSelectedCellCollection cells)
        {
            return cells.Cast<DataGridViewCell>().Select(x => x.ColumnIndex).Distinct().Count() == 1;
        }

        /// <summary>
        /// The rows that hold a selected cell, top down.
        /// </summary>
        public static List<DataGridViewRow> GetSelectedRows(DataGridView dataGridView)
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow).Distinct().OrderBy(x => x.Index).ToList();
        }
    }
}
